/*
 * Checks LogHelper's five log4net loggers. Configure gives each logger named in Names its own file
 * appender in a fresh temporary folder. The test writes through LogHelper and reads each file
 * back. It then calls ReinitializeLoggers with a device name, which redirects all five loggers to
 * files under the application's log folder. The repository is shut down before the folders are
 * deleted, so no appender holds a file open.
 */
using System;
using System.IO;
using Apps.Log;
using log4net;
using log4net.Appender;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using Xunit;

namespace Tests.Log
{
    public class LogHelperTests
    {
        /// <summary>
        /// Each of these logger names gets its own file, named after the logger, in Configure.
        /// </summary>
        private static readonly string[] Names = { "DefaultUI", "DefaultPageManager", "ResultError", "FrontendUI", "ModuleUI" };

        private static string Configure(string dir)
        {
            // The host program configures the five loggers, each with one file appender.
            var hierarchy = (Hierarchy)LogManager.GetRepository(typeof(LogHelper).Assembly);
            foreach (var name in Names)
            {
                // The layout writes "LEVEL message" lines, which is the text the asserts search
                // for, such as "INFO ui line".
                var layout = new PatternLayout("%level %message%newline");
                // Layouts and appenders built in code must be activated before use.
                layout.ActivateOptions();
                // MinimalLock opens the file only while writing, so the test can read the files
                // while the appenders are still attached.
                var appender = new FileAppender { File = Path.Combine(dir, name + ".log"), Layout = layout, AppendToFile = true, LockingModel = new FileAppender.MinimalLock() };
                appender.ActivateOptions();
                var logger = (Logger)hierarchy.GetLogger(name);
                // Removing existing appenders first keeps a repeated Configure from writing each
                // line twice.
                logger.RemoveAllAppenders();
                logger.AddAppender(appender);
                // Level.All lets the Debug line of the module logger through.
                logger.Level = log4net.Core.Level.All;
            }
            hierarchy.Configured = true;
            return dir;
        }

        [Fact]
        public void EachLoggerWritesToItsFileAndReinitializeMovesThemUnderTheDevice()
        {
            // A GUID-named folder keeps each run's log files apart.
            string dir = Configure(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "loghelper-" + Guid.NewGuid().ToString("N"))).FullName);
            LogHelper.Info("ui line");
            LogHelper.pageCreateLog.Info("page line");
            LogHelper.resultLog.Error("result line");
            LogHelper.frontedLog.Warn("frontend line");
            LogHelper.moduleLog.Debug("module line");
            Assert.Contains("INFO ui line", File.ReadAllText(Path.Combine(dir, "DefaultUI.log")));
            // Only the message is checked here, not the level prefix.
            Assert.Contains("page line", File.ReadAllText(Path.Combine(dir, "DefaultPageManager.log")));
            Assert.Contains("ERROR result line", File.ReadAllText(Path.Combine(dir, "ResultError.log")));
            Assert.Contains("WARN frontend line", File.ReadAllText(Path.Combine(dir, "FrontendUI.log")));
            Assert.Contains("DEBUG module line", File.ReadAllText(Path.Combine(dir, "ModuleUI.log")));
            // GetLogPath returns the file of the named logger's appender.
            Assert.Equal(Path.Combine(dir, "ModuleUI.log"), LogHelper.GetLogPath("ModuleUI"));

            string device = "dev" + Guid.NewGuid().ToString("N").Substring(0, 6);
            // After this call every logger writes into per-device folders; the old files stop
            // receiving lines.
            LogHelper.ReinitializeLoggers(device);
            Assert.Equal(device, LogHelper.deviceName);
            LogHelper.Info("after ui");
            LogHelper.pageCreateLog.Info("after page");
            LogHelper.resultLog.Error("after result");
            LogHelper.frontedLog.Info("after frontend");
            LogHelper.moduleLog.Info("after module");

            // The code appends "log\\<device>" to BaseDirectory as it is.
            string root = AppDomain.CurrentDomain.BaseDirectory + Path.Combine("log", device);
            try
            {
                // Three of the loggers share a UI folder with their own file names, while the
                // front-end and module loggers get folders of their own.
                Assert.Contains("after ui", File.ReadAllText(Path.Combine(root, "UI", "Ui.log")));
                Assert.Contains("after page", File.ReadAllText(Path.Combine(root, "UI", "SystemLog.log")));
                Assert.Contains("after result", File.ReadAllText(Path.Combine(root, "UI", "ResultError.log")));
                Assert.Contains("after frontend", File.ReadAllText(Path.Combine(root, "FrontendUI", "FrontendUI.log")));
                Assert.Contains("after module", File.ReadAllText(Path.Combine(root, "ModuleUI", "ModuleUI.log")));
                // The first file no longer gets lines written after the reinitialisation.
                Assert.DoesNotContain("after ui", File.ReadAllText(Path.Combine(dir, "DefaultUI.log")));
            }
            finally
            {
                // Shutdown closes every appender so the log files can be deleted.
                LogManager.GetRepository(typeof(LogHelper).Assembly).Shutdown();
                Directory.Delete(root, true);
                Directory.Delete(dir, true);
            }
        }
    }
}
