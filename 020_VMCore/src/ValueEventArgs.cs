using System;

namespace VM.Core
{
    /// <summary>A value reported for one execution.</summary>
    public class ValueEventArgs : EventArgs
    {
        public object Value { get; set; }

        public uint ExecuteCount { get; set; }
    }
}
