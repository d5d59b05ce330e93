using System;

namespace VMControls.Interface.Attributes
{
    /// <summary>
    /// Property-grid metadata: the resource key of the property's Name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class AttrNameAttribute : Attribute
    {
        public AttrNameAttribute(string key)
        {
            Key = key;
        }

        public string Key { get; }
    }
}
