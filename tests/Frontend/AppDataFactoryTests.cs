using System;
using System.IO;
using VM.AppData;
using VM.Utility;
using Xunit;

namespace Tests.Frontend
{
    public class AppDataFactoryTests
    {
        [Fact]
        public void FirstLoadWritesDefaultsAndBackupThenSavedSettingsAreReloaded()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "appdata-" + Guid.NewGuid().ToString("N"))).FullName;
            Directory.CreateDirectory(Path.Combine(dir, "RevertSource"));
            File.WriteAllText(Path.Combine(dir, "WelcomePage.GIF"), "gif");
            AppDataFactory.AppDataFilePath = Path.Combine(dir, "AppData.dat");
            AppDataFactory.AppSavedDataFilePath = Path.Combine(dir, "RevertSource", "AppData.dat");
            AppDataFactory.AppDataGifPath = Path.Combine(dir, "WelcomePage.GIF");
            AppDataFactory.AppSavedDataGifPath = Path.Combine(dir, "RevertSource", "WelcomePage.GIF");
            AppDataFactory.AppLibConfigPath = Path.Combine(dir, "Librarys.Config");
            AppDataFactory.AppDataExePath = Path.Combine(dir, "absent.exe");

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
            Assert.Equal("Line3", loaded.AppName);
            Assert.Equal("Line3Temp.cfg", loaded.AppCfgTempName);
            Assert.True(loaded.IsHideLogo);
            // The revert copy keeps the first-run defaults.
            Assert.False(SerializationHelper.DeSerialization<AppData>(AppDataFactory.AppSavedDataFilePath).IsHideLogo);
        }
    }
}
