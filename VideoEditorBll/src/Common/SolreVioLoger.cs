/*
 * Configures log4net in code with two rolling files under LogPath, and offers one Log method that
 * formats an entry and writes it on a background task. Debug-level entries go to the DebugLog
 * folder and Info through Fatal go to the ErrorLog folder, because both appenders hang on the root
 * logger with level filters. The setup runs once, when the singleton is constructed, so the
 * instance must be created before log output appears.
 */
using log4net;
using log4net.Layout;
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace VideoEditor.Bll.Common
{

    public sealed class SolreVioLoger : SingletonBase<SolreVioLoger>, ILog
    {
        private log4net.ILog m_logSystem = LogManager.GetLogger(LogType.System.ToString());
        private log4net.ILog m_logDebug = LogManager.GetLogger(LogType.DEBUG.ToString());
        private log4net.ILog m_logError = LogManager.GetLogger(LogType.Error.ToString());
        private log4net.ILog m_logUserOperation = LogManager.GetLogger(LogType.UserOperation.ToString());
        private log4net.ILog m_logFatal = LogManager.GetLogger(LogType.Fatal.ToString());

        private SolreVioLoger()
        {
            InitialLoger();
        }
        /// <summary>
        /// 日志组件配置
        /// </summary>
        private static void InitialLoger()
        {
            try
            {
                // Each entry is written as the message, a newline and a dashed separator line.
                var patternLayout = new PatternLayout("%message%newline ---------------------------------------- %newline");

                //创建debug级别的处理日志
                var logDebugRepository = LogManager.CreateRepository("debug");
                log4net.Appender.RollingFileAppender debugAppender = new log4net.Appender.RollingFileAppender();
                debugAppender.Name = "DebugAppender";
                debugAppender.Layout = patternLayout;
                // With StaticLogFileName off and this DatePattern, files are named DebugLog_
                // followed by the date and .log. Composite rolling starts a new file each day and
                // at 1MB, and keeps 5 size backups.
                debugAppender.File = System.IO.Path.Combine(PathUtils.LogPath, "DebugLog", "DebugLog_");
                debugAppender.Encoding = Encoding.UTF8;
                debugAppender.MaximumFileSize = "1MB";   // 每个文件大小
                debugAppender.MaxSizeRollBackups = 5;   // 备份文件数量
                debugAppender.AppendToFile = true;
                debugAppender.StaticLogFileName = false;
                debugAppender.DatePattern = "yyyy-MM-dd'.log'";
                debugAppender.RollingStyle = log4net.Appender.RollingFileAppender.RollingMode.Composite;
                // MinimalLock opens the file only while writing an entry, so another process can
                // open it in between.
                debugAppender.LockingModel = new log4net.Appender.FileAppender.MinimalLock();
                //使此logger只能处理Debug级别的日志
                var debugFilter = new log4net.Filter.LevelRangeFilter();
                debugFilter.LevelMin = log4net.Core.Level.Debug;
                debugFilter.LevelMax = log4net.Core.Level.Debug;
                debugAppender.AddFilter(debugFilter);
                debugAppender.ActivateOptions();

                //创建Info到Fatal级别的日志
                var logErrorRepository = LogManager.CreateRepository("error");
                log4net.Appender.RollingFileAppender infoAppender = new log4net.Appender.RollingFileAppender();
                infoAppender.Name = "ErrorAppender";
                infoAppender.Layout = patternLayout;
                infoAppender.File = System.IO.Path.Combine(PathUtils.LogPath, "ErrorLog", "ErrorLog_");
                infoAppender.Encoding = Encoding.UTF8;
                infoAppender.MaximumFileSize = "1MB";   // 每个文件大小
                infoAppender.MaxSizeRollBackups = 5;   // 备份文件数量
                infoAppender.AppendToFile = true;
                infoAppender.StaticLogFileName = false;
                infoAppender.DatePattern = "yyyy-MM-dd'.log'";
                infoAppender.RollingStyle = log4net.Appender.RollingFileAppender.RollingMode.Composite;
                infoAppender.LockingModel = new log4net.Appender.FileAppender.MinimalLock();
                //使此logger只能处理Info到Fatal级别的日志
                var infoFilter = new log4net.Filter.LevelRangeFilter();
                infoFilter.LevelMin = log4net.Core.Level.Info;
                infoFilter.LevelMax = log4net.Core.Level.Fatal;
                infoAppender.AddFilter(infoFilter);
                infoAppender.ActivateOptions();

                //使用默认的repository
                log4net.Repository.Hierarchy.Hierarchy hierarchy = (log4net.Repository.Hierarchy.Hierarchy)LogManager.GetRepository();
                log4net.Repository.Hierarchy.Logger logger = hierarchy.Root;

                logger.AddAppender(debugAppender);   // 为root添加debugLog
                logger.AddAppender(infoAppender);    // 为root添加infoLog
                // The root accepts all levels, which leaves filtering to the two appender filters.
                logger.Level = log4net.Core.Level.All;

                hierarchy.Configured = true;
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Formats the entry on the calling thread, then queues the write. An Error entry from
        /// managed thread 7 reads [Error][time in yyyy-MM-dd HH:mm:ss fff][7] message. Entries from
        /// calls close together may reach the file out of call order, and the bracketed time shows
        /// the real order.
        /// </summary>
        public void Log(LogType logType, string logContent, Exception ex = null)
        {
            // The id is taken here because the task runs on a pool thread whose id would differ.
            var strThreadID = Thread.CurrentThread.ManagedThreadId.ToString();
            LogContext context = new LogContext(logType, string.Format("[{0}][{1}][{2}] {3}", logType, System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss fff"), strThreadID, logContent), ex);
            Task.Factory.StartNew((object c) =>
            {
                LogContext logContext = c as LogContext;
                var log = LogManager.GetLogger("Logging");
                // System and DEBUG go to the debug file. Error, Exception, Fatal and UserOperation
                // go to the error file. Any other LogType value writes nothing.
                switch (logContext.LogType)
                {
                    case LogType.System:
                    case LogType.DEBUG:
                        log.Debug(logContext.LogContent);
                        break;
                    case LogType.Error:
                        log.Error(logContext.LogContent, logContext.Exception);
                        break;
                    case LogType.Exception:
                    case LogType.Fatal:
                        log.Fatal(logContext.LogContent, logContext.Exception);
                        break;
                    case LogType.UserOperation:
                        log.Info(logContext.LogContent);
                        break;
                }
            }, context);
        }
    }
}
