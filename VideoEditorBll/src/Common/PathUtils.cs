/*
 * Works out the application's folders once, in the static constructor, from the ApplicationName
 * setting in the executable's config file. It creates the cache and output folders when they are
 * missing and empties the top level of the cache folder on first use.
 */
using System;
using System.Configuration;
using System.IO;
using System.Security.AccessControl;

namespace VideoEditor.Bll.Common
{
    public static class PathUtils
    {
        public static string CachePath { get; private set; }
        public static string OutPutCachePath { get; private set; }
        public static string LogPath { get; private set; }
        public static string AppPath { get; private set; }
        public static string DownLoadPath { get; private set; }

        static PathUtils()
        {
            Configuration configFile = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            // A missing setting makes this line throw, which fails the type initializer, and every
            // later use of PathUtils then throws TypeInitializationException.
            var appName = configFile.AppSettings.Settings["ApplicationName"].Value;

            // This is the current working directory, which is the executable folder only when the
            // process starts there.
            AppPath = Environment.CurrentDirectory;
            CachePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), appName);
            LogPath = Path.Combine(CachePath, "Logs");

            if (!Directory.Exists(CachePath))
            {
                DirectoryInfo directoryInfo = Directory.CreateDirectory(CachePath);
                try
                {
                    DirectorySecurity tempDirSecurity = directoryInfo.GetAccessControl();
                    tempDirSecurity.AddAccessRule(new FileSystemAccessRule("Everyone", FileSystemRights.FullControl, AccessControlType.Allow));
                }
                catch (PlatformNotSupportedException)
                {
                    // Mono has no access control lists; the folder is created all the same.
                }
            }
            DirectoryInfo directoryCacheDir = new DirectoryInfo(CachePath);
            // Only files directly in CachePath are removed, and read-only ones are set to Normal
            // first so Delete succeeds. Subfolders such as Logs and Configs are kept.
            foreach (FileInfo file in directoryCacheDir.GetFiles())
            {
                file.Attributes = FileAttributes.Normal;
                file.Delete();
            }

            OutPutCachePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), appName, "output");
            if (!Directory.Exists(OutPutCachePath))
            {
                Directory.CreateDirectory(OutPutCachePath);
            }

            DownLoadPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");
        }


    }
}
