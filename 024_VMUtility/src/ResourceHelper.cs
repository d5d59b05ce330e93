using System.Windows;

namespace VM.Utility
{
    /// <summary>
    /// Looks up a text resource (such as a localised string) in the running application's resources.
    /// </summary>
    public static class ResourceHelper
    {
        /// <summary>
        /// The string stored under key, or the key itself when there is none.
        /// </summary>
        public static string FindResoure(string key)
        {
            return FindResoure(key, key);
        }

        /// <summary>
        /// The string stored under key, or defaultValue when there is none.
        /// </summary>
        public static string FindResoure(string key, string defaultValue)
        {
            return Application.Current?.TryFindResource(key) as string ?? defaultValue;
        }
    }
}
