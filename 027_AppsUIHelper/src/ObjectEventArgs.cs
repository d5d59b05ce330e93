using System;

namespace Apps.UIHelper.Extern
{
    /// <summary>
    /// Carries the object an event or command refers to, such as a drawn region or a picked item.
    /// </summary>
    public class ObjectEventArgs : EventArgs
    {
        public object Param { get; set; }
    }
}
