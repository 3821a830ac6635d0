/*
 * Checks logging and dump cleanup against the folders under PathUtils.LogPath. One test logs an
 * entry of each LogType through the shared SolreVioLoger, polls the DebugLog and ErrorLog folders
 * until every entry shows up or twenty seconds pass, then checks which folder each entry landed
 * in; the other checks that DumpUtil.DeleteDump removes a dump file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using VideoEditor.Bll.Common;
using Xunit;

namespace Tests
{
    public class LoggingTests
    {
        [Fact]
        public void EntriesGoToTheDebugOrTheErrorLogByType()
        {
            // A fresh GUID mark keeps entries from earlier runs from matching.
            string mark = Guid.NewGuid().ToString("N");
            LogType[] types = (LogType[])Enum.GetValues(typeof(LogType));
            foreach (LogType type in types)
                SingletonBase<SolreVioLoger>.Instance.Log(type, mark + type, new Exception());

            // The entries are written on pool threads.
            string debug = "", error = "";
            var waited = Stopwatch.StartNew();
            while (types.Any(t => !(debug + error).Contains(mark + t)) && waited.Elapsed < TimeSpan.FromSeconds(20))
            {
                Thread.Sleep(100);
                debug = ReadLogs("DebugLog");
                error = ReadLogs("ErrorLog");
            }
            foreach (LogType type in types)
            {
                // System and DEBUG entries go only to DebugLog; every other type goes only to
                // ErrorLog.
                bool toDebug = type == LogType.DEBUG || type == LogType.System;
                Assert.Equal(toDebug, debug.Contains(mark + type));
                Assert.Equal(!toDebug, error.Contains(mark + type));
            }
        }

        static string ReadLogs(string folder)
        {
            string path = Path.Combine(PathUtils.LogPath, folder);
            if (!Directory.Exists(path))
                return "";
            return string.Concat(Directory.GetFiles(path).Select(file =>
            {
                // Opening with shared read-write access lets the files be read while the logger
                // may still hold them open.
                using (var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                    return reader.ReadToEnd();
            }));
        }

        [Fact]
        public void DeleteDumpRemovesTheDumpsInTheLogFolder()
        {
            Directory.CreateDirectory(PathUtils.LogPath);
            string dump = Path.Combine(PathUtils.LogPath, "VideoEditor.DMP");
            File.WriteAllText(dump, "");
            DumpUtil.DeleteDump();
            Assert.False(File.Exists(dump));
        }
    }
}
