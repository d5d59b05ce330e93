namespace Apps.XmlUI
{
    /// <summary>
    /// One entry of the log viewer: time ("yyyy-MM-dd HH:mm:ss"), type and text.
    /// </summary>
    public class LogContect
    {
        public string LogInfoTime { get; set; }

        public string LogType { get; set; }

        public string LogEvent { get; set; }
    }
}
