using System;

namespace VMControls.Interface.Attributes
{
    /// <summary>
    /// Property-grid metadata: how the property is shown.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class AttrDesignTypeAttribute : Attribute
    {
        public AttrDesignTypeAttribute(DesignType designType)
        {
            DesignType = designType;
        }

        public DesignType DesignType { get; }
    }
}
