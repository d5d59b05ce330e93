/*
 * Holds the application's name, version and UI-visibility settings, and derives file names and a
 * version string from them. The name-based properties fall back to the "ApplicationName"
 * configuration value unless IsUseCustomName is set. VersionInfo first asks GetVersionInfo for the
 * "VM" entry in the version file. Only when that comes back empty does it use CustomVersion or
 * build a localized "Build" string stamped with a file date. GetVersionInfo takes the version file
 * name from the shared instance returned by AppDataFactory.Instance(), which creates and loads
 * that instance on first use.
 */
using System;
using VM.Utility;
using VM.Utility.SingleInstance;
using System.Linq;

namespace VM.AppData
{
    public class AppData
    {
        #region 成员变量

        public const string GroupInfoName = "ToolGroup.xml";
        public const string ToolInfoName = "ToolItemInfo.xml";
        public const string ApplicationInfoName = "ApplicationItemInfo.xml";
        public const string SaveSol = "SaveSol";
        public const string SaveSolRemote = "SaveSolRemote";
        public const string OpenSol = "OpenSol";
        public const string OpenSolRemote = "OpenSolRemote";
        public const string OpenProcess = "OpenProcess";
        public const string OpenApp = "OpenApp";

        /// <summary>
        /// Both directory fields are static, so their paths are computed once, when the class is
        /// first used, and a later change of working path does not affect them.
        /// </summary>
        public static string ModulesDir = CurrentPathHelper.Instance.GetCurrentPath() +
            "//Module(sp)//x64//";
        public static string ApplicationTemplateDir = System.AppDomain.CurrentDomain.SetupInformation.ApplicationBase +
            "//ApplicationTemplate//";
        #endregion

        #region 构造函数

        /// <summary>
        /// Every hide flag starts false. IsUseCustomCopyright and CustomCopyright are not set here,
        /// so they stay false and null.
        /// </summary>
        public AppData()
        {
            this.IsNeutral = false;

            //IAI file name
            this.IsUseCustomName = false;
            // CustomName is preloaded with the configured name, so turning on IsUseCustomName
            // without editing it still yields the same name.
            this.CustomName = ConfigurationHelper.GetConfig("ApplicationName");

            //IAI version
            this.IsUseCustomVersion = false;
            this.CustomVersion = "4.2.0";

            this.IsHideWelcomePage = false;
            this.IsHideHelp = false;
            this.IsHideLogo = false;
            this.IsHideCopyright = false;
            this.IsHideMultiLanguage = false;
            this.IsHideGuideLine = false;
            this.IsHideServerAppLOGO = false;
        }

        #endregion

        #region 公共属性

        public bool IsNeutral
        {
            get;
            set;
        }

        public bool IsUseCustomName { get; set; }

        public string CustomName { get; set; }

        public bool IsUseCustomVersion { get; set; }

        public string CustomVersion { get; set; }

        public bool IsUseCustomCopyright { get; set; }
        public string CustomCopyright { get; set; }

        public bool IsHideWelcomePage { get; set; }

        public bool IsHideHelp { get; set; }
        public bool IsHideLogo { get; set; }
        public bool IsHideCopyright { get; set; }
        public bool IsHideMultiLanguage { get; set; }
        public bool IsHideGuideLine { get; set; }

        public bool IsHideServerAppLOGO { get; set; }

        /// <summary>
        /// 应用程序名称
        /// </summary>
        public string AppName
        {
            get
            {
                // The configuration is read again on each access, so the name is not cached.
                if (!IsUseCustomName)
                {
                    return ConfigurationHelper.GetConfig("ApplicationName");
                }

                return this.CustomName;
            }
        }

        /// <summary>
        /// 配置文件名称
        /// </summary>
        public string AppCfgName
        {
            get
            {
                // With ApplicationName "X" and IsUseCustomName false, this gives "X.cfg", and
                // AppCfgTempName gives "XTemp.cfg".
                var name = IsUseCustomName ? CustomName : ConfigurationHelper.GetConfig("ApplicationName");
                string str = name + ".cfg";
                return str;
            }
        }

        public string AppCfgTempName
        {
            get
            {
                var name = IsUseCustomName ? CustomName : ConfigurationHelper.GetConfig("ApplicationName");
                string str = name + "Temp.cfg";
                return str;
            }
        }

        /// <summary>
        /// 版本信息配置文件在原始安装路径的定义
        /// </summary>
        public string VersionCfg
        {
            get { return "VersionInfo.config"; }
        }

        /// <summary>
        /// 应用程序版本信息
        /// </summary>
        public string VersionInfo
        {
            get
            {
                // The version file entry takes precedence, and CustomVersion is consulted only
                // when that entry is missing or empty.
                string version = GetVersionInfo("VM");

                if (string.IsNullOrEmpty(version))
                {
                    if (this.IsUseCustomVersion)
                    {
                        return this.CustomVersion;
                    }

                    // The eight-digit yyyyMMdd stamp is appended directly after " Build", with no
                    // separator.
                    version = Apps.Localization.AppLocalizationService.GetLang("Lang_version") + " Build";
                    string filePath = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory,
                        ConfigurationHelper.GetConfig("ApplicationName") + ".exe");
                    // The executable is looked up under the base directory using the configured
                    // application name, not the custom name.
                    if (System.IO.File.Exists(filePath))
                    {
                        System.IO.FileInfo file = new System.IO.FileInfo(filePath);
                        version += file.LastWriteTime.ToString("yyyyMMdd");
                    }
                    else
                    {
                        //exe不存在时，取myLibs目录的日期信息
                        System.IO.DirectoryInfo directoryInfo = new System.IO.DirectoryInfo(System.AppDomain.CurrentDomain.SetupInformation.ApplicationBase +
                            "myLibs");
                        // This reads the folder's timestamp without first checking that the folder
                        // exists.
                        version += directoryInfo.LastWriteTime.ToString("yyyyMMdd");
                    }
                }

                return version;
            }
        }

        #endregion

        #region 公共实例方法

        /// <summary>
        /// 获取版本信息
        /// </summary>
        /// <param name="key">关键字节点</param>
        /// <returns></returns>
        public string GetVersionInfo(string key)
        {
            // An empty string comes back when the file is absent or has no matching entry, and
            // VersionInfo treats that as "no version".
            string v = "";
            //版本文件路径
            string configFile = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory,
                AppDataFactory.Instance().VersionCfg);
            if (System.IO.File.Exists(configFile))
            {
                // Only direct children of the root named VersionInfo are searched, and among
                // duplicates with the same Key the first one wins.
                var xElement = System.Xml.Linq.XDocument.Load(configFile).Root.Elements().Where(x => x.Name == "VersionInfo")
                    .FirstOrDefault(x => x.Attribute("Key").Value == key);
                if (null != xElement)
                {
                    // A value of "A-B@C" has its hyphens removed to give "AB@C", and is then cut
                    // at the first "@" to give "AB".
                    v = xElement.Attribute("Value").Value.Replace("-", "");
                    if (v.IndexOf("@") > -1)
                    {
                        v = v.Substring(0, v.IndexOf("@"));
                    }
                }
            }

            return v;
        }

        #endregion
    }
}
