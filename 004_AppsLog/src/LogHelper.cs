/*
 * Sends application logging through five log4net loggers that are looked up by name and cached in
 * static fields, and the Debug, Error and Info shortcuts all write to the DefaultUI logger.
 * ReinitializeLoggers points each logger's first FileAppender at a file under log\<deviceName>,
 * creating the UI, FrontendUI and ModuleUI folders first so the appenders can open their files.
 * GetLogPath reads back the file a named logger currently writes to. log4net must have attached
 * appenders before ReinitializeLoggers or GetLogPath is called.
 */
#region using

using log4net;

using log4net.Appender;

using log4net.Repository.Hierarchy;

using System;

using System.IO;

#endregion

namespace Apps.Log
{
    /// <summary>
    /// 日志写入帮助类
    /// </summary>
    public class LogHelper
    {
        /// <summary>
        /// Each field caches the ILog for one logger name; it is filled on first property access
        /// and reused afterwards.
        /// </summary>
        private static ILog _objLog;
        private static ILog _pageCreateLog;
        private static ILog _resultLog;
        private static ILog _frontedLog;
        private static ILog _moduleLog;

        /// <summary>
        /// Set by ReinitializeLoggers while it builds the log path; it stays null until that runs.
        /// </summary>
        public static string deviceName;

        /// <summary>
        /// 发布器界面记录日志
        /// </summary>
        public static ILog objLog
        {
            get
            {
                if (_objLog == null)
                {
                    _objLog = LogManager.GetLogger(@"DefaultUI");
                }
                return _objLog;
            }
        }

        /// <summary>
        /// After ReinitializeLoggers, this logger writes to UI\SystemLog.log, not to a folder of
        /// its own.
        /// </summary>
        public static ILog pageCreateLog
        {
            get
            {
                if (_pageCreateLog == null)
                {
                    _pageCreateLog = LogManager.GetLogger(@"DefaultPageManager");
                }
                return _pageCreateLog;
            }
        }

        /// <summary>
        /// ResultError shares the UI folder with DefaultUI and DefaultPageManager, so it relies on
        /// that folder being created for them.
        /// </summary>
        public static ILog resultLog
        {
            get
            {
                if (_resultLog == null)
                {
                    _resultLog = LogManager.GetLogger(@"ResultError");
                }
                return _resultLog;
            }
        }

        public static ILog frontedLog
        {
            get
            {
                if (_frontedLog == null)
                {
                    _frontedLog = LogManager.GetLogger(@"FrontendUI");
                }
                return _frontedLog;
            }
        }

        public static ILog moduleLog
        {
            get
            {
                if (_moduleLog == null)
                {
                    _moduleLog = LogManager.GetLogger(@"ModuleUI");
                }
                return _moduleLog;
            }
        }

        /// <summary>
        /// 记录 debug 级别的日志
        /// </summary>
        /// <param name="message">日志内容</param>
        public static void Debug(object message)
        {
            // Debug, Error and Info all go to DefaultUI, so after reinitialization they land in
            // UI\Ui.log.
            objLog.Debug(message);
        }

        /// <summary>
        /// 记录 Error 级别的日志
        /// </summary>
        /// <param name="message">日志内容</param>
        public static void Error(object message)
        {
            objLog.Error(message);
        }

        /// <summary>
        /// 记录 Info 级别的日志
        /// </summary>
        public static void Info(object message)
        {
            objLog.Info(message);
        }

        /// <summary>
        /// 获取记录的文件名
        /// </summary>
        public static string GetLogPath(string name)
        {
            // Only the first appender is inspected, so the logger needs at least one appender; the
            // result is null if that appender is not a FileAppender.
            FileAppender appender = ((Logger)LogManager.GetLogger(name).Logger).Appenders[0] as FileAppender;
            return appender?.File;
        }

        /// <summary>
        /// The device name is also kept in the static deviceName field, which the log viewer
        /// reads. All five named loggers must already be configured with a FileAppender as their
        /// first appender.
        /// </summary>
        public static void ReinitializeLoggers(string deviceName)
        {
            // The assignment inside the expression also stores the device name in the static
            // field; for example, base "C:\App\" and "Dev1" give "C:\App\log\Dev1".
            string path = AppDomain.CurrentDomain.BaseDirectory + "log\\" + (LogHelper.deviceName = deviceName);
            var pmPath = path + @"\UI";
            var uiPath = path + @"\FrontendUI";
            var modulePath = path + @"\ModuleUI";
            var uiSysLogPath = path + @"\UI\SystemLog.log";
            var uiUiLogPath = path + @"\UI\Ui.log";
            var resultErrorPath = path + @"\UI\ResultError.log";
            var frontendPath = path + @"\FrontendUI\FrontendUI.log";
            var moduleUiPath = path + @"\ModuleUI\ModuleUI.log";

            var pmAppender = GetLogFileAppender(@"DefaultPageManager");
            var uiAppender = GetLogFileAppender(@"DefaultUI");
            var resultAppender = GetLogFileAppender(@"ResultError");
            var frontendAppender = GetLogFileAppender(@"FrontendUI");
            var moduleUiAppender = GetLogFileAppender(@"ModuleUI");

            // A folder is made only when neither the folder nor its log file exists;
            // CreateDirectory also creates the missing log and device folders above it.
            if (!File.Exists(uiUiLogPath) && !Directory.Exists(pmPath))
            {
                Directory.CreateDirectory(pmPath);
            }
            if (!File.Exists(frontendPath) && !Directory.Exists(uiPath))
            {
                Directory.CreateDirectory(uiPath);
            }
            if (!File.Exists(moduleUiPath) && !Directory.Exists(modulePath))
            {
                Directory.CreateDirectory(modulePath);
            }

            // Appenders are repointed only after the folders exist, because activation opens the
            // new file right away.
            ActivateNewLogSet(pmAppender, uiSysLogPath);
            ActivateNewLogSet(uiAppender, uiUiLogPath);
            ActivateNewLogSet(resultAppender, resultErrorPath);
            ActivateNewLogSet(frontendAppender, frontendPath);
            ActivateNewLogSet(moduleUiAppender, moduleUiPath);
        }

        private static FileAppender GetLogFileAppender(string logObjName)
        {
            return ((Logger)LogManager.GetLogger(logObjName)?.Logger).Appenders[0] as FileAppender;
        }

        private static void ActivateNewLogSet(FileAppender appender, string logPath)
        {
            // Setting File alone does not switch the output; ActivateOptions closes the current
            // file and opens logPath.
            appender.File = logPath;
            appender.ActivateOptions();
        }
    }
}
