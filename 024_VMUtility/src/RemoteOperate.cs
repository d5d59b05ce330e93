namespace VM.Utility.SingleInstance
{
    /// <summary>Whether the program works on a remote server (files are then chosen on that machine).</summary>
    public static class RemoteOperate
    {
        public static bool IsRemoteMode { get; set; }
    }
}
