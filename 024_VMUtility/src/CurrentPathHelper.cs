using System;
using System.IO;

namespace VM.Utility.SingleInstance
{
    /// <summary>
    /// Folder that holds the front end's own files (Lang, LangCFG, ErrorCode, Module(sp)): the folder of
    /// these assemblies, ending with a separator. When a host program from another folder loads them,
    /// the front end runs in SDK mode.
    /// </summary>
    public sealed class CurrentPathHelper
    {
        private static readonly CurrentPathHelper instance = new CurrentPathHelper();

        private readonly string currentPath;

        private CurrentPathHelper()
        {
            currentPath = Path.GetDirectoryName(typeof(CurrentPathHelper).Assembly.Location) + Path.DirectorySeparatorChar;
        }

        public static CurrentPathHelper Instance
        {
            get { return instance; }
        }

        public bool IsSDKMode
        {
            get
            {
                return !string.Equals(Path.GetFullPath(currentPath).TrimEnd(Path.DirectorySeparatorChar),
                    Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory).TrimEnd(Path.DirectorySeparatorChar),
                    StringComparison.OrdinalIgnoreCase);
            }
        }

        public string GetCurrentPath()
        {
            return currentPath;
        }
    }
}
