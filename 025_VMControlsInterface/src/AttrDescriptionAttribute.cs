using System;

namespace VMControls.Interface.Attributes
{
    /// <summary>
    /// Property-grid metadata: the resource key of the property's Description.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class AttrDescriptionAttribute : Attribute
    {
        public AttrDescriptionAttribute(string key)
        {
            Key = key;
        }

        public string Key { get; }
    }
}
