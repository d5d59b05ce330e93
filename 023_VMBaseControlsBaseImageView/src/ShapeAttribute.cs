/*
 * Attributes that tag a display class with the interface type it shows. The constructor rejects
 * null and non-interface types, so InterfaceType is always an interface. The Shape and ROI
 * subclasses keep the two lookups apart, because each converter reads only its own subclass.
 */
using System;

namespace VMBaseControls.Base.ImageView
{
    /// <summary>
    /// At most one per class, and derived classes do not pick it up.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class DisplayForInterfaceTypeAttribute : Attribute
    {
        private Type _interfaceType;
        public Type InterfaceType
        {
            get { return _interfaceType; }
        }

        public DisplayForInterfaceTypeAttribute(Type interfaceType)
        {
            if (interfaceType == null)
                throw new ArgumentNullException("interfaceType");

            if (!interfaceType.IsInterface)
                throw new ArgumentException("interfaceType must be a interface");

            _interfaceType = interfaceType;
        }
    }

    public class ShapeDisplayForInterfaceTypeAttribute : DisplayForInterfaceTypeAttribute
    {
        public ShapeDisplayForInterfaceTypeAttribute(Type interfaceType) : base(interfaceType)
        {
        }
    }

    public class ROIDisplayForInterfaceTypeAttribute : DisplayForInterfaceTypeAttribute
    {
        public ROIDisplayForInterfaceTypeAttribute(Type interfaceType) : base(interfaceType)
        {
        }
    }
}
