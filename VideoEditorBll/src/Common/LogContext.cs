/*
 * Holds one log entry (its category, formatted text and optional exception) so it can be passed as
 * the state object to the background task that writes it.
 */
using System;

namespace VideoEditor.Bll.Common
{
    public class LogContext
    {
        public LogType LogType
        {
            get;
            set;
        }
        public string LogContent
        {
            get;
            set;
        }
        public Exception Exception
        {
            get;
            set;
        }

        public LogContext()
        {

        }

        public LogContext(LogType logType, string logContent)
            : this(logType, logContent, null)
        {

        }

        public LogContext(LogType logType, string logContent, Exception exception)
        {
            LogType = logType;
            LogContent = logContent;
            Exception = exception;
        }
    }
}
