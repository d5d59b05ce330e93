using System;
using System.Reflection;

namespace Apps.UIHelper.Extern
{
    /// <summary>
    /// Reads and writes a value through a dotted property path ("BridgeObjA.ColorA") on an item.
    /// </summary>
    public static class ItemsHelper
    {
        /// <summary>
        /// Writes value to the last property of the path; nothing happens when a step is missing
        /// or null.
        /// </summary>
        public static void SetBindingProperty(object source, string path, object value)
        {
            PropertyInfo property = Resolve(ref source, path);
            property?.SetValue(source, value);
        }

        /// <summary>
        /// Hands the value at the path to callback; a missing or null step gives no call.
        /// </summary>
        public static void GetBindingProperty(object source, string path, Action<object> callback)
        {
            PropertyInfo property = Resolve(ref source, path);
            if (property == null)
                return;
            object value = property.GetValue(source);
            if (value != null)
                callback?.Invoke(value);
        }

        /// <summary>
        /// Walks all steps but the last; source becomes the owner of the returned property.
        /// </summary>
        private static PropertyInfo Resolve(ref object source, string path)
        {
            if (source == null || string.IsNullOrEmpty(path))
                return null;
            string[] names = path.Split('.');
            for (int i = 0; i < names.Length; i++)
            {
                PropertyInfo property = FindProperty(source.GetType(), names[i]);
                if (property == null)
                    return null;
                if (i == names.Length - 1)
                    return property;
                source = property.GetValue(source);
                if (source == null)
                    return null;
            }
            return null;
        }

        /// <summary>
        /// The most derived declaration wins, so a property hidden with 'new' is not ambiguous.
        /// </summary>
        private static PropertyInfo FindProperty(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                PropertyInfo property = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (property != null)
                    return property;
            }
            return null;
        }
    }
}
