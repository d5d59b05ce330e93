using System;

namespace VMControls.BaseInterface
{
    /// <summary>
    /// Passed with a display object's ValueChanged when one of its properties was edited, as
    /// opposed to a plain EventArgs for a new value.
    /// </summary>
    public class PropertyEventArgs : EventArgs
    {
    }
}
