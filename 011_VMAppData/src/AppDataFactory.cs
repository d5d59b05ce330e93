using System.IO;
using VM.Utility;

namespace VM.AppData
{
    /// <summary>
    /// AppData工厂类
    /// </summary>
    public static class AppDataFactory
    {
        #region 成员变量
        private static AppData _appData = null;
        public static string AppDataFilePath = System.AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "\\AppData.dat";
        public static string AppSavedDataFilePath = System.AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "\\Resources\\RevertSource\\AppData.dat";        
        public static string AppDataGifPath = System.AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "\\WelcomePage.GIF";
        public static string AppSavedDataGifPath = System.AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "\\Resources\\RevertSource\\WelcomePage.GIF";
        public static string AppLibConfigPath = System.AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "\\myLibs\\Librarys.Config";
        public static string AppSaveLibConfigPath = System.AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "\\Resources\\RevertSource\\Librarys.Config";
        public static string AppDataExePath = System.AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "\\BrivaVel.exe";
        public static string AppDataBackupExePath = System.AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "\\Resources\\RevertSource\\BrivaVel.exe";
        #endregion

        #region 公共方法
        /// <summary>
        /// AppData实例
        /// </summary>
        /// <returns></returns>
        public static AppData Instance(bool isLoadData = true)
        {
            // This is lazy initialization without locking, so two threads on the first call can
            // each build and load an instance. isLoadData only matters on that first call, and
            // later calls return the cached object whatever flag is passed.
            if (_appData == null)
            {
                _appData = new AppData();
                if (isLoadData)
                {
                    LoadAppData();
                }
            }

            return _appData;
        }

        /// <summary>
        /// 加载数据
        /// 1、如果不存在则创建
        /// </summary>
        public static void LoadAppData()
        {
            try
            {
                // On first run, defaults are written and the pristine copy under RevertSource is
                // kept for revert. An existing pristine copy is never overwritten, so the
                // first-seen state is preserved.
                if (!File.Exists(AppDataFilePath))
                {
                    AppData appData = new AppData();
                    SerializationHelper.Serialization(appData, AppDataFilePath);
                    if (!File.Exists(AppSavedDataFilePath))
                    {
                        SerializationHelper.Serialization(appData, AppSavedDataFilePath);
                    }
                    // When the GIF is missing, this throws. The empty catch below then skips the
                    // later backups; the file just written holds the defaults already in place.
                    File.Copy(AppDataGifPath, AppSavedDataGifPath, true);
                }

                // The stored data is read before the backups below, so a missing GIF or
                // RevertSource folder does not leave the defaults in its place. This replaces any
                // instance created by Instance(). A file that cannot be read leaves the defaults.
                _appData = SerializationHelper.DeSerialization<AppData>(AppDataFilePath);

                // This backs up a data file that already existed before any backup was made.
                if (File.Exists(AppDataFilePath) && !File.Exists(AppSavedDataFilePath))
                {
                    File.Copy(AppDataFilePath, AppSavedDataFilePath, true);
                    File.Copy(AppDataGifPath, AppSavedDataGifPath, true);
                }

                if (File.Exists(AppLibConfigPath) && !File.Exists(AppSaveLibConfigPath))
                {
                    File.Copy(AppLibConfigPath, AppSaveLibConfigPath, true);
                }

                if (File.Exists(AppDataExePath) && !File.Exists(AppDataBackupExePath))
                {
                    // Without the overwrite flag, this copy is made only once, because the guard
                    // ensures no backup exists yet.
                    File.Copy(AppDataExePath, AppDataBackupExePath);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 保存数据
        /// </summary>
        public static void SaveAppData()
        {
            // When the data file has been deleted, unsaved in-memory changes are discarded and
            // defaults are written instead.
            if (!File.Exists(AppDataFilePath))
            {
                _appData = new AppData();
            }
            // When no instance was ever created and the file exists, _appData is null here.
            SerializationHelper.Serialization(_appData, AppDataFilePath);
        }
        #endregion
    }
}
