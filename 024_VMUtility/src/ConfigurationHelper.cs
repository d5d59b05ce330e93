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
                config.Save(ConfigurationSaveMode.Modified);
                ConfigurationManager.RefreshSection("appSettings");
            }
        }
    }
}
