using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace VideoEditor.Bll
{
    public static class PipeUtil
    {
        /// <summary>
        /// Names of the named pipes that exist now. Windows lists them under \\.\pipe\; elsewhere
        /// each is a socket "CoreFxPipe_&lt;name&gt;" in the temp folder.
        /// </summary>
        public static List<string> GetPipes()
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                return Directory.GetFiles(@"\\.\pipe\").Select(Path.GetFileName).ToList();
            }
            const string prefix = "CoreFxPipe_";
            return Directory.GetFiles(Path.GetTempPath(), prefix + "*")
                .Select(p => Path.GetFileName(p).Substring(prefix.Length)).ToList();
        }
    }
}
