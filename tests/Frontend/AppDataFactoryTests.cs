/*
 * Tests the settings factory against files in a private temp folder. The first load writes default
 * settings and a revert copy. A save followed by a reload gives a new instance that carries the
 * saved values. A missing welcome GIF or revert copy does not stop the load. A second test checks
 * that a version file beside the test binaries wins over the custom version.
 */
using System;
using System.IO;
using System.Xml.Linq;
using VM.AppData;
using VM.Utility;
using Xunit;

namespace Tests.Frontend
{
    public class AppDataFactoryTests
    {
        /// <summary>The settings files go to a folder of their own (the factory's path settings).</summary>
        static AppDataFactoryTests()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "appdata-" + Guid.NewGuid().ToString("N"))).FullName;
            Directory.CreateDirectory(Path.Combine(dir, "RevertSource"));
            File.WriteAllText(Path.Combine(dir, "WelcomePage.GIF"), "gif");
            // The paths are static and set here, before any test calls the factory. The GIF
            // written above lets the first load produce the revert-folder GIF checked below.
            AppDataFactory.AppDataFilePath = Path.Combine(dir, "AppData.dat");
            AppDataFactory.AppSavedDataFilePath = Path.Combine(dir, "RevertSource", "AppData.dat");
            AppDataFactory.AppDataGifPath = Path.Combine(dir, "WelcomePage.GIF");
            AppDataFactory.AppSavedDataGifPath = Path.Combine(dir, "RevertSource", "WelcomePage.GIF");
            AppDataFactory.AppLibConfigPath = Path.Combine(dir, "Librarys.Config");
            AppDataFactory.AppDataExePath = Path.Combine(dir, "absent.exe");
        }

        [Fact]
        public void FirstLoadWritesDefaultsAndBackupThenSavedSettingsAreReloaded()
        {
            AppData data = AppDataFactory.Instance();
            Assert.True(File.Exists(AppDataFactory.AppDataFilePath));
            Assert.True(File.Exists(AppDataFactory.AppSavedDataGifPath));

            data.IsUseCustomName = true;
            data.CustomName = "Line3";
            data.IsHideLogo = true;
            AppDataFactory.SaveAppData();
            AppDataFactory.LoadAppData();

            AppData loaded = AppDataFactory.Instance(false);
            Assert.NotSame(data, loaded);
            // With IsUseCustomName set, the custom name "Line3" becomes AppName, and the temp
            // config name is that name plus "Temp.cfg".
            Assert.Equal("Line3", loaded.AppName);
            Assert.Equal("Line3Temp.cfg", loaded.AppCfgTempName);
            Assert.True(loaded.IsHideLogo);
            // The revert copy keeps the first-run defaults.
            Assert.False(SerializationHelper.DeSerialization<AppData>(AppDataFactory.AppSavedDataFilePath).IsHideLogo);

            // Without the welcome GIF and the revert copy, only the backups fail: the stored data still loads.
            File.Delete(AppDataFactory.AppSavedDataFilePath);
            File.Delete(AppDataFactory.AppDataGifPath);
            // This change is never saved, so the reload below brings back "Line3".
            loaded.CustomName = "Unsaved";
            AppDataFactory.LoadAppData();
            Assert.Equal("Line3", AppDataFactory.Instance(false).AppName);
        }

        [Fact]
        public void VersionComesFromTheVersionFileBeforeTheCustomVersion()
        {
            var data = new AppData { IsUseCustomVersion = true, CustomVersion = "9.9" };
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, data.VersionCfg);
            new XElement("Root", new XElement("VersionInfo", new XAttribute("Key", "VM"), new XAttribute("Value", "4-2-0@abc"))).Save(file);
            try
            {
                // The value "4-2-0@abc" reads as "420". A key with no entry gives "".
                Assert.Equal("420", data.VersionInfo);
                Assert.Equal("", data.GetVersionInfo("Other"));
            }
            finally
            {
                File.Delete(file);
            }
            // Once the version file is deleted, the custom version "9.9" is used.
            Assert.Equal("9.9", data.VersionInfo);
        }
    }
}
