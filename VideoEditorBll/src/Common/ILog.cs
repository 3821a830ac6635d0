/*
 * Writes a typed log entry, with an optional exception attached.
 */
using System;

namespace VideoEditor.Bll.Common
{
    public interface ILog
    {
        void Log(LogType logType, string logContent, Exception ex = null);
    }
}
