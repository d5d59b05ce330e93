using System;

namespace VMControls.Interface.Attributes
{
    /// <summary>
    /// Property-grid metadata: the resource key of the property's Categ.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class AttrCategAttribute : Attribute
    {
        public AttrCategAttribute(string key)
        {
            Key = key;
        }

        public string Key { get; }
    }
}
