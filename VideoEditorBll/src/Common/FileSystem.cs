/*
 * File helpers for looking up a file, mirroring a folder tree and moving a file to a name that
 * does not clash. Failures go to the shared logger. CopyFolder reports them by returning false,
 * and ReNameFile reports them as an InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace VideoEditor.Bll.Common
{
    public static class FileSystem
    {
        /// <summary>
        /// Returns null for a null, empty or missing path instead of throwing.
        /// </summary>
        public static FileInfo GetFileInfo(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return null;
            }
            if (!File.Exists(fileName))
            {
                return null;
            }

            return new FileInfo(fileName);
        }

        /// <summary>
        /// Copies the tree under sourcePath into destPath and creates folders as needed. A file is
        /// written only when the destination copy is missing or has an older UTC last-write time,
        /// so newer destination files are kept.
        /// </summary>
        public static bool CopyFolder(string sourcePath, string destPath)
        {
            bool bSuccess = true;
            try
            {
                if (!Directory.Exists(destPath))
                {
                    Directory.CreateDirectory(destPath);
                }
                DirectoryInfo dir = new DirectoryInfo(sourcePath);

                FileInfo[] fileInfos = dir.GetFiles();
                foreach (FileInfo file in fileInfos)
                {
                    var destFilePath = Path.Combine(destPath, file.Name);
                    if (File.Exists(destFilePath))
                    {
                        FileInfo destFileInfo = new FileInfo(destFilePath);
                        if (file.LastWriteTimeUtc > destFileInfo.LastWriteTimeUtc)
                        {
                            file.CopyTo(destFilePath, true);
                        }
                    }
                    else
                    {
                        file.CopyTo(destFilePath, true);
                    }
                }
                DirectoryInfo[] directoryInfos = dir.GetDirectories();
                foreach (DirectoryInfo childDir in directoryInfos)
                {
                    // A failure deeper in the tree stops the copy at once, and the nested call has
                    // already logged its exception.
                    if (!CopyFolder(childDir.FullName, Path.Combine(destPath, childDir.Name)))
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                bSuccess = false;
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Exception, ex.StackTrace, ex);
            }
            return bSuccess;
        }
        /// <summary>
        /// Moves the file to destFileName, or to the next free numbered name when that path exists,
        /// and returns the path used.
        /// </summary>
        public static string ReNameFile(string sourceFileName, string destFileName)
        {
            if (!File.Exists(sourceFileName))
                throw new FileNotFoundException("sourceFileName");
            try
            {
                if (!File.Exists(destFileName))
                    File.Move(sourceFileName, destFileName);
                else
                {
                    string fileName = Path.GetFileNameWithoutExtension(destFileName);
                    string extName = Path.GetExtension(destFileName);
                    string directory = Path.GetDirectoryName(destFileName);

                    // A wildcard match finds siblings such as name(2).ext, and the regex below
                    // keeps only the digits between the brackets.
                    var fileAry = Directory.GetFiles(directory, fileName + "(*)" + extName);
                    int max = 0;
                    int temp = 1;
                    foreach (var file in fileAry)
                    {
                        var tmpFile = Path.GetFileNameWithoutExtension(file);
                        // For fileName a and file a(3), the groups are a(, 3 and ), and replacing
                        // the match with $2 leaves 3. Names whose brackets hold no number do not
                        // parse and are skipped.
                        var tmpName = Regex.Replace(tmpFile, @"(" + Regex.Escape(fileName) + @"\()(\d+)(\)(\S*))", "$2");

                        if (int.TryParse(tmpName, out temp))
                        {
                            if (temp > max)
                                max = temp;
                        }
                    }
                    // With a.mp4, a(1).mp4 and a(3).mp4 present, max is 3 and the file moves to
                    // a(4).mp4. Gaps in the numbering are not reused, and with no numbered
                    // siblings the name gets (1).
                    destFileName = Path.Combine(directory,
                        string.Format("{0}({1}){2}", fileName, max + 1, extName));
                    File.Move(sourceFileName, destFileName);
                }
            }
            catch (Exception ex)
            {
                destFileName = string.Empty;
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Exception, ex.StackTrace, ex);
                // Callers see only this generic exception, while the original exception is in the
                // log.
                throw new InvalidOperationException("Rename Failed");
            }
            return destFileName;
        }
    }
}
