using System;

namespace VMControls.Interface
{
    /// <summary>A value to render, with its type and the execution it belongs to.</summary>
    public class RenderDataEventArgs : EventArgs
    {
        public object Value { get; set; }

        public string ValueType { get; set; }

        public uint ExecuteCount { get; set; }

        public bool IsLowQuality { get; set; }
    }
}
