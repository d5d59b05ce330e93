using System.Runtime.InteropServices;

namespace Apps.Interface
{
    /// <summary>
    /// One edge point of a pattern-match result: position in image pixels and its score flag
    /// (0 dark, 1 bright).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct MVBPATMATCH_EDGEPOINT_OUT
    {
        public float x;
        public float y;
        public int score_flag;
    }
}
