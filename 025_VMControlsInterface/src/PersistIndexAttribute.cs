using System;

namespace VMControls.Interface.Attributes
{
    /// <summary>
    /// Marks a property whose items are addressed by index when a path is persisted.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class PersistIndexAttribute : Attribute
    {
    }
}
