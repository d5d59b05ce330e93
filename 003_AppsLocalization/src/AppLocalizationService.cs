/*
 * Translates UI text keys through WPF resource dictionaries and stores the chosen language in an
 * XML config file. A lazily created singleton dictionary loads Lang/<language>.xaml at startup,
 * using the language read from LangCFG/LanguageSet.cfg. The static service looks keys up in that
 * dictionary first, then in an error-code dictionary once GetErrorCodeResouce has loaded one. If
 * neither has the key, it returns the key itself. The two Binding subclasses route bound values
 * through the same lookup, and ChangeLanguage only raises an event that its subscribers handle.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Xml;

namespace Apps.Localization
{
    /// <summary>
    /// Every member is static, so the two dictionary properties and the event are shared by the
    /// whole process.
    /// </summary>
    public static class AppLocalizationService
    {
        #region 语言
        /// <summary>语言
        /// </summary>
        public static System.EventHandler<System.EventArgs> LanguageChangeEvent;
        /// <summary> 语言更新
        /// </summary>
        public static void ChangeLanguage(string language)
        {
            // The sender and the event args are both null, so handlers must not dereference them.
            if (LanguageChangeEvent != null)
            {
                LanguageChangeEvent(null, null);
            }
        }
        /// <summary>语言保存
        /// </summary>
        public static void LangSetSave(string Langtype)
        {
            //绝对路径
            XmlDocument xmlInfo = new XmlDocument();
            // The current path is used as a prefix with no separator added, and Load throws here
            // if the file is missing; nothing in this method catches it.
            string strUrl = VM.Utility.SingleInstance.CurrentPathHelper.Instance.GetCurrentPath() + "LangCFG\\LanguageSet.cfg";
            xmlInfo.Load(strUrl);
            // Throws if the file lacks the BrivaVelCfgRoot/LangSet node, since
            // SelectSingleNode then returns null.
            xmlInfo.SelectSingleNode("BrivaVelCfgRoot/LangSet").InnerText = Langtype;
            // The whole document is written back to the file it was loaded from, so other nodes in
            // the file are kept.
            xmlInfo.Save(strUrl);
        }
        /// <summary>得语言配置
        /// </summary>
        public static string GetLangParm()
        {
            //绝对路径
            XmlDocument xmlInfo = new XmlDocument();
            string strUrl = VM.Utility.SingleInstance.CurrentPathHelper.Instance.GetCurrentPath() + "LangCFG\\LanguageSet.cfg";
            xmlInfo.Load(strUrl);
            // The constructor of LocalizationResourceDictionary checks that the file exists before
            // calling this, but a missing LangSet node still throws there and is swallowed.
            return xmlInfo.SelectSingleNode("BrivaVelCfgRoot/LangSet").InnerText;
        }
        #endregion
        #region 资源
        /// <summary>资源
        /// </summary>
        public static ResourceDictionary LangResourceDictionary { get; private set; }

        /// <summary> 返回资源
        /// </summary>
        public static string GetLang(string InfoKey)
        {
            try
            {
                // An empty or null key gives null, not the key, unlike every other miss below.
                if (string.IsNullOrEmpty(InfoKey))
                {
                    return null;
                }

                // Percent-wrapped text is passed through unchanged, e.g. "%Save%" gives "Save" and
                // "%%" gives "". A lone "%" has length 1, so it goes on to the dictionary lookup.
                if (InfoKey.First() == '%' && InfoKey.Last() == '%' && InfoKey.Length > 1)
                {
                    return InfoKey.Substring(1, InfoKey.Length - 2);
                }

                if (LocalizationResourceDictionary.GetInstance() == null)
                {
                    return InfoKey;
                }

                // The ResourceDictionary indexer yields null for a missing key, and the cast
                // throws for a non-string value; the catch below then returns the key.
                string lang = (string)LocalizationResourceDictionary.GetInstance()[InfoKey];
                // The error-code dictionary is only consulted after GetErrorCodeResouce has
                // assigned it.
                if (lang == null && ErrorCodeResourceDictionary != null)
                {
                    lang = (string)ErrorCodeResourceDictionary[InfoKey];
                }
                return lang ?? InfoKey;
            }
            catch
            {
                return InfoKey;
            }
        }

        /// <summary>
        /// Wrapping in percent signs makes GetLang return the text as is, so literal text can
        /// travel where a key is expected.
        /// </summary>
        public static string UnDoTranslate(string info)
        {
            return "%" + info + "%";
        }

        /// <summary>
        /// 取多分隔符的词组的本地化资源
        /// </summary>
        public static string GetLangSet(string inputString, char separator)
        {
            // Each segment is translated separately, e.g. "a..b" with '.' gives GetLang("a") +
            // ".." + GetLang("b"), since the empty segment yields null and Join writes null as
            // empty; a null input throws here.
            var values = inputString.Split(separator).Select(p =>
            {
                return GetLang(p);
            });
            return string.Join(separator + "", values);
        }
        /// <summary>调取不到时选用默认值
        /// </summary>
        public static string GetLang(string InfoKey, string InfoValue)
        {
            try
            {
                // Contains is used instead of a null check, so a key stored with a null value
                // still returns null. If the error-code dictionary is not loaded yet, the access
                // throws and the catch returns InfoValue.
                if (LocalizationResourceDictionary.GetInstance().Contains(InfoKey))
                {
                    return (string)LocalizationResourceDictionary.GetInstance()[InfoKey];
                }
                else if (ErrorCodeResourceDictionary.Contains(InfoKey))
                {
                    return (string)ErrorCodeResourceDictionary[InfoKey];
                }
                else
                {
                    return InfoValue;
                }
            }
            catch (Exception)
            {
                return InfoValue;
            }
        }
        /// <summary>返回资源字典
        /// </summary>
        public static ResourceDictionary GetResource(LanguageType languageType, System.Globalization.CultureInfo cultureInfo)
        {
            string strSource = "pack://SiteOfOrigin:,,,/Language/" + languageType.ToString() + "/" + cultureInfo.Name + ".xaml";
            Uri uriSource = new Uri(strSource, System.UriKind.RelativeOrAbsolute);
            // Setting Source loads the XAML, and the new dictionary replaces whatever this
            // property held before.
            LangResourceDictionary = new ResourceDictionary { Source = uriSource };
            return LangResourceDictionary;
        }

        /// <summary>获取文件名格式的语言代码 eg:en-us:英语 zh-cn:中文
        /// </summary>
        public static string GetLangType()
        {
            // The dictionary's own "Language" entry decides the code: "English" gives en-us, and
            // any other value, including the key itself echoed back on a miss, gives zh-cn.
            string Language = GetLang("Language");
            string strLanguage = "zh-cn";
            switch (Language)
            {
                case "DefaultCH":
                    strLanguage = "zh-cn";
                    break;
                case "English":
                    strLanguage = "en-us";
                    break;
                default:
                    strLanguage = "zh-cn";
                    break;
            }
            return strLanguage;
        }
        /// <summary>错误代码资源
        /// </summary>
        public static ResourceDictionary ErrorCodeResourceDictionary { get; private set; }

        #region 相应文字加句号
        // 配对的英文标点与中文标点字符串，同一位置的两个字符互相对应。
        private const string ch = "。；，：？！、“”‘’（）—";
        /// <summary>
        /// Characters at the same index correspond, so '！' at index 5 of ch becomes '!' at index 5
        /// of en; both strings hold 14 characters.
        /// </summary>
        private const string en = ".;,:?!\\\"\"''()-";

        /// <summary>根据中英文 对话结尾增加相应符号
        /// </summary>
        public static string GetPunctuation(string para)
        {
            string resultPara = para;
            // GetLangType does a fresh lookup on every call, and outside en-us the text is
            // returned exactly as given.
            if (GetLangType() == "en-us")
            {
                char[] ch1 = para.ToCharArray();
                for (int i = 0; i < ch1.Length; i++)
                {
                    var index = ch.IndexOf(ch1[i]);
                    if (index != -1) ch1[i] = en[index];
                }
                // A trailing space is appended, e.g. "完成！" becomes "完成! " (only the punctuation is
                // swapped).
                resultPara = new string(ch1) + " ";
            }

            return resultPara;
        }
        #endregion

        /// <summary>返回资源字典
        /// </summary>
        public static ResourceDictionary GetErrorCodeResouce(LanguageType languageType, System.Globalization.CultureInfo cultureInfo)
        {
            // Same path scheme as GetResource but under ErrorCode, and GetLang falls back to this
            // dictionary only after it is assigned.
            string strSource = "pack://SiteOfOrigin:,,,/ErrorCode/" + languageType.ToString() + "/" + cultureInfo.Name + ".xaml";
            Uri uriSource = new Uri(strSource, System.UriKind.RelativeOrAbsolute);
            ErrorCodeResourceDictionary = new ResourceDictionary { Source = uriSource };
            return ErrorCodeResourceDictionary;
        }
        #endregion
    }
    /// <summary>本地化资源字典
    /// </summary>
    public class LocalizationResourceDictionary : Apps.BaseData.DynamicResourceDictionary
    {
        private static object syncObj = new object();
        private static LocalizationResourceDictionary instance = null;

        /// <summary>获取实例
        /// </summary>
        public static LocalizationResourceDictionary GetInstance()
        {
            // Double-checked locking: the outer test skips the lock once the instance exists, and
            // the inner test stops two threads that both passed the first check from each
            // constructing one.
            if (instance == null)
            {
                lock (syncObj)
                {
                    if (instance == null)
                    {
                        instance = new LocalizationResourceDictionary();
                    }
                }
            }
            return instance;
        }

        /// <summary>实例
        /// </summary>
        public static LocalizationResourceDictionary Instance
        {
            get { return GetInstance(); }
        }

        /// <summary>构造函数
        /// </summary>
        public LocalizationResourceDictionary()
        {
            try
            {
                // In SDK mode with a culture not starting with "zh", en-US becomes both the
                // process-wide default culture and the current thread's culture before any text
                // loads.
                if (VM.Utility.SingleInstance.CurrentPathHelper.Instance.IsSDKMode && !System.Globalization.CultureInfo.CurrentCulture.Name.StartsWith("zh"))
                {
                    System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("en-US");
                    System.Globalization.CultureInfo.DefaultThreadCurrentCulture = culture;
                    System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = culture;
                    System.Threading.Thread.CurrentThread.CurrentCulture = culture;
                    System.Threading.Thread.CurrentThread.CurrentUICulture = culture;
                }
                string strLanguage = "zh-cn";
                Uri uriSource = null;
                // Without the config file the language stays zh-cn, so Lang/zh-cn.xaml is loaded.
                if (System.IO.File.Exists(@VM.Utility.SingleInstance.CurrentPathHelper.Instance.GetCurrentPath() + @"LangCFG/LanguageSet.cfg"))
                {
                    strLanguage = AppLocalizationService.GetLangParm();
                }
                uriSource = new Uri(VM.Utility.SingleInstance.CurrentPathHelper.Instance.GetCurrentPath() + @"/Lang/" + strLanguage + ".xaml", System.UriKind.RelativeOrAbsolute);
                // Setting Source loads the XAML. Any failure in this constructor is swallowed,
                // leaving an instance with no loaded source whose lookups return null.
                base.Source = uriSource;
            }
            catch
            {
            }
        }
    }
    /// <summary>路径资源绑定
    /// </summary>
    public class PathResourceBinding : Binding
    {
        public PathResourceBinding()
        {
            // All instances share one stateless converter.
            this.Converter = PathOfLangConverter.Current;
        }
        public PathResourceBinding(string path)
            : this()
        {
            Path = new PropertyPath(path);
        }
        /// <summary>绑定转换
        /// </summary>
        class PathOfLangConverter : IValueConverter
        {
            /// <summary>实例
            /// </summary>
            public static readonly PathOfLangConverter Current = new PathOfLangConverter();
            const char pot = '.';
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                if (value == null) return value;
                // For example, "Menu.File" becomes GetLang("Menu") + "." + GetLang("File").
                var lang = ((string)value).Split(pot).Select(p =>
                {
                    return AppLocalizationService.GetLang(p);
                });
                return string.Join(pot + "", lang);
            }
            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // Only one-way bindings work; a binding that writes back to its source throws
                // here.
                throw new NotImplementedException();
            }
        }
    }
    /// <summary>语言包
    /// </summary>
    public class ResourceBinding : Binding
    {
        public ResourceBinding()
        {
            this.Converter = LangConverter.Current;
        }
        public ResourceBinding(string path)
            : this()
        {
            Path = new PropertyPath(path);
        }
        /// <summary>语言包转换
        /// </summary>
        class LangConverter : IValueConverter
        {
            /// <summary>实例
            /// </summary>
            public static readonly LangConverter Current = new LangConverter();
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                if (value == null) return value;
                // ToString lets non-string values such as enum members serve as keys.
                return AppLocalizationService.GetLang(value.ToString());
            }
            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotImplementedException();
            }
        }
    }

    /// <summary> 资源类型
    /// </summary>
    public enum LanguageType
    {
        /// <summary>通用
        /// </summary>
        GeneralFramework,
        /// <summary>操作
        /// </summary>
        Operation
    }
}
