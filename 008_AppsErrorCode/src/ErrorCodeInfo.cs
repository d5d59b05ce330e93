/*
 * Turns numeric error codes into localized text read from a per-language XAML resource dictionary
 * in an "ErrorCode" folder. The static constructor fixes the folder, and each GetErrorInfo call
 * first runs LoadErrorCode. LoadErrorCode rebuilds the table only when the active localization
 * language differs from the cached one.
 */
using Apps.Localization;
using Apps.Log;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using VM.Utility.SingleInstance;

namespace Apps.ErrorCode
{
    public class ErrorCodeInfo
    {
        private static Dictionary<ulong, string> ErrorInfo { get; set; }

        /**
         * 错误码信息的存取路径
         */
        private static string FilePath
        {
            get;
            set;
        }

        /**
         * 存储当前的错误码语言
         */
        private static string LangSet { get; set; }

        static ErrorCodeInfo()
        {
            // In SDK mode the folder sits under the helper's current path; otherwise it sits under
            // the application base directory.
            if (CurrentPathHelper.Instance.IsSDKMode)
            {
                FilePath = string.Format("{0}/{1}/", CurrentPathHelper.Instance.GetCurrentPath(), "ErrorCode");
            }
            else
            {
                FilePath = string.Format("{0}/{1}/", AppDomain.CurrentDomain.BaseDirectory, "ErrorCode");
            }
        }
        /**
         * 加载错误码
         */
        private static bool LoadErrorCode()
        {
            try
            {
                // The language name is the file name of the active localization source, so
                // ".../zh-CN.xaml" gives "zh-CN".
                string currentEnv = Path.GetFileNameWithoutExtension(LocalizationResourceDictionary.Instance.Source.AbsoluteUri);
                // LangSet starts null, so the first call always loads.
                if (LangSet != currentEnv)
                {
                    String filepath = String.Format("{0}{1}.xaml", FilePath, currentEnv);

                    ResourceDictionary resource = new ResourceDictionary() { Source = new Uri(filepath, UriKind.RelativeOrAbsolute) };
                    ErrorInfo = new Dictionary<ulong, string>();
                    foreach (DictionaryEntry code in resource)
                    {
                        // Keys are parsed as hex, so "8000001A" becomes 0x8000001A. A key that
                        // fails to parse or repeats throws, the method returns false, and LangSet
                        // stays unchanged, so the next call retries.
                        ErrorInfo.Add(Convert.ToUInt64(code.Key.ToString(), 16), code.Value.ToString());
                    }
                    LangSet = currentEnv;
                    return true;
                }
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error(string.Format("{0},{1}", ex.Message, ex.StackTrace?.ToString()));
                return false;
            }
        }

        /*
         * 获取错误码以文本的方式返回。
         * @nErrorCode： 具体的错误码。
         */
        public static string GetErrorInfo(int nErrorCode)
        {
            if (LoadErrorCode())
            {
                // The uint cast maps negative codes onto high hex keys, so -2147483622 matches
                // 0x8000001A.
                if (ErrorInfo.ContainsKey((uint)nErrorCode))
                    return ErrorInfo[(uint)nErrorCode];
                else
                    return AppLocalizationService.GetLang("未知错误信息") + String.Format("({0:X000})", nErrorCode);
            }
            else
            {
                return AppLocalizationService.GetLang("Lang_ErrorCodeInfoMessage");
            }
        }
    }

}
