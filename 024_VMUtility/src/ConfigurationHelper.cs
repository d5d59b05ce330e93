/*
 * Stores program settings in two places: the appSettings of the configuration file named by the
 * AppDomain setup, and a small INI file of last-used folders in the folder of these assemblies.
 * Every read and write takes the one syncObj lock, so calls from different threads of this process
 * do not interleave. The configuration is reopened from disk on each call rather than cached. The
 * INI code finds sections by bracketed lines and keys by a "key=" prefix, with local and remote
 * folders kept in separate sections.
 */
using System;
using System.Configuration;

namespace VM.Utility
{
    /// <summary>
    /// Reads and writes the appSettings entries of the running program's configuration file
    /// (the AppDomain's ConfigurationFile, for example VisionMaster.exe.config).
    /// </summary>
    public static class ConfigurationHelper
    {
        private static readonly object syncObj = new object();

        private static Configuration OpenConfiguration()
        {
            // Maps the file given by the AppDomain setup, so whatever configuration file the
            // AppDomain was started with is read and written.
            var map = new ExeConfigurationFileMap { ExeConfigFilename = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile };
            return ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
        }

        /// <summary>
        /// Value of the key, or null when the key is absent.
        /// </summary>
        public static string GetConfig(string key)
        {
            lock (syncObj)
            {
                return OpenConfiguration().AppSettings.Settings[key]?.Value;
            }
        }

        /// <summary>
        /// Sets the key (adding it when absent) and writes the file.
        /// </summary>
        public static void SaveConfig(string key, string value)
        {
            lock (syncObj)
            {
                var config = OpenConfiguration();
                var setting = config.AppSettings.Settings[key];
                if (setting == null)
                {
                    config.AppSettings.Settings.Add(key, value);
                }
                else
                {
                    setting.Value = value;
                }
                // Modified mode writes only changed entries; RefreshSection makes later
                // ConfigurationManager.AppSettings reads reload the section instead of returning
                // their cached copy.
                config.Save(ConfigurationSaveMode.Modified);
                ConfigurationManager.RefreshSection("appSettings");
            }
        }

        /// <summary>
        /// The folder last used to open or save a file for the module kind (moduleDir), kept in
        /// DefaultOpenPath.ini under the program's folder; null when none was kept.
        /// </summary>
        public static string INIGetDefaultOpenPath(string moduleDir)
        {
            return ReadIni("DefaultOpenPath", moduleDir);
        }

        public static void INISetDefaultOpenPath(string dir, string moduleDir)
        {
            WriteIni("DefaultOpenPath", moduleDir, dir);
        }

        /// <summary>The same for folders of the remote machine, kept apart from the local ones.</summary>
        public static string INIGetDefaultOpenRemotePath(string moduleDir)
        {
            return ReadIni("DefaultOpenRemotePath", moduleDir);
        }

        public static void INISetDefaultOpenRemotePath(string dir, string moduleDir)
        {
            WriteIni("DefaultOpenRemotePath", moduleDir, dir);
        }

        private static string IniFile
        {
            // Built on every access from CurrentPathHelper, whose path already ends with a
            // separator.
            get { return System.IO.Path.Combine(SingleInstance.CurrentPathHelper.Instance.GetCurrentPath(), "DefaultOpenPath.ini"); }
        }

        private static string ReadIni(string section, string key)
        {
            lock (syncObj)
            {
                if (!System.IO.File.Exists(IniFile))
                    return null;
                string current = null;
                // Lines are trimmed, and the first "key=" line inside the wanted section wins; a
                // null key is treated as empty. Example: under [DefaultOpenPath], the line
                // "Mono=C:\img" returns "C:\img" for key "Mono".
                foreach (var line in System.IO.File.ReadAllLines(IniFile))
                {
                    string text = line.Trim();
                    if (text.StartsWith("[") && text.EndsWith("]"))
                        current = text.Substring(1, text.Length - 2);
                    else if (current == section && text.StartsWith((key ?? "") + "="))
                        return text.Substring((key ?? "").Length + 1);
                }
                return null;
            }
        }

        private static void WriteIni(string section, string key, string value)
        {
            lock (syncObj)
            {
                var lines = System.IO.File.Exists(IniFile) ? new System.Collections.Generic.List<string>(System.IO.File.ReadAllLines(IniFile)) : new System.Collections.Generic.List<string>();
                string entry = (key ?? "") + "=" + value;
                // A missing section is appended at the end of the file, followed by its entry.
                int sectionLine = lines.FindIndex(p => p.Trim() == "[" + section + "]");
                if (sectionLine < 0)
                {
                    lines.Add("[" + section + "]");
                    lines.Add(entry);
                }
                else
                {
                    int i = sectionLine + 1;
                    // Scans only up to the next section header; on a match it replaces the line
                    // and breaks, leaving i on that line.
                    for (; i < lines.Count && !lines[i].Trim().StartsWith("["); i++)
                    {
                        if (lines[i].Trim().StartsWith((key ?? "") + "="))
                        {
                            lines[i] = entry;
                            break;
                        }
                    }
                    // With no match, i stops at the next header or past the end, so the entry
                    // becomes the section's last line. Example: ["[A]","x=1","[B]"] with key y in
                    // A inserts at index 2, before "[B]".
                    if (i >= lines.Count || lines[i].Trim().StartsWith("["))
                        lines.Insert(i, entry);
                }
                // The whole file is rewritten on each call.
                System.IO.File.WriteAllLines(IniFile, lines);
            }
        }
    }
}
