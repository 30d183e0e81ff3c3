/*
 * Writes log entries to a SelneTro.log file through a log4net repository built in code, and maps
 * the several LogType spellings onto debug, warn, error and info.
 */
using System;
using System.IO;
using log4net.Appender;
using log4net.Core;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using SelneTro.LogFactory.ITF;

namespace SelneTro.LogFactory.Impl.Log4Net
{
    /// <summary>Writes every entry to logFolder/SelneTro.log through log4net.</summary>
    public class Log4NetImpl : ILog
    {
        private readonly log4net.ILog _log;

        public Log4NetImpl(string logFolder)
        {
            Directory.CreateDirectory(logFolder);
            LogFile = Path.Combine(logFolder, "SelneTro.log");
            // Each instance gets a fresh repository with a unique name, which keeps this appender
            // out of the global log4net setup and out of other instances.
            var repository = (Hierarchy)log4net.LogManager.CreateRepository("SelneTro-" + Guid.NewGuid().ToString("N"));
            var layout = new PatternLayout("%date [%thread] %-5level %message%newline%exception");
            layout.ActivateOptions();
            // Appends to the existing file as UTF-8 without a byte order mark; MinimalLock holds
            // the file only during each write, so other processes can open it between entries.
            var appender = new FileAppender
            {
                File = LogFile,
                AppendToFile = true,
                Encoding = new System.Text.UTF8Encoding(false),
                Layout = layout,
                LockingModel = new FileAppender.MinimalLock()
            };
            appender.ActivateOptions();
            repository.Root.AddAppender(appender);
            repository.Root.Level = Level.All;
            repository.Configured = true;
            _log = log4net.LogManager.GetLogger(repository.Name, "SelneTro");
        }

        public string LogFile { get; }

        public void Log(LogType type, string message, Exception exception = null)
        {
            // The prefix keeps the exact spelling passed, e.g. LogType.INF with "ready" is written
            // at info level as "[INF] ready".
            string text = "[" + type + "] " + message;
            switch (type)
            {
                case LogType.DBG:
                case LogType.DEBUG:
                    _log.Debug(text, exception);
                    break;
                case LogType.WRN:
                case LogType.WARN:
                    _log.Warn(text, exception);
                    break;
                case LogType.ERROR:
                case LogType.Error:
                    _log.Error(text, exception);
                    break;
                // INF, INFO, Info, Step and UserAction all fall here and are logged as info.
                default:
                    _log.Info(text, exception);
                    break;
            }
        }
    }
}
