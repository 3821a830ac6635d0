/*
 * Holds the file extensions the editor treats as video or audio. It uses them to build an
 * open-file dialog filter, to classify a file by its extension and to collect supported files
 * under a folder tree. It also picks an export file name that does not collide with an existing
 * file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using VideoEditor.Model;

namespace VideoEditor.Bll.Common
{
    public class FileOpration
    {
        /// <summary>
        /// Extensions are stored in lowercase with the leading dot, the form Path.GetExtension
        /// returns, so GetFileType lowercases its input before the lookup.
        /// </summary>
        public static readonly HashSet<string> VideoTypeList = new HashSet<string>()
        {
            ".mp4", ".mov", ".mkv", ".avi", ".wmv", ".m4v", ".xvid",
             ".asf", ".dv", ".mpeg", ".vob", ".webm",
            ".ogv", ".divx",".3gp", ".mxf", ".ts", ".trp", ".mpg", ".flv", ".f4v",".m2ts"
        };
        public static readonly HashSet<string> AudioTypeList = new HashSet<string>()
        {
            ".mp3", ".wav", ".wma", ".aac", ".aiff", ".ogg", ".m4a",".ac3", ".m4b",".m4r"
        };
        /// <summary>
        /// 获取过滤格式列表
        /// </summary>
        /// <returns></returns>
        public static string GetFilter()
        {
            StringBuilder videos = CombineStr(VideoTypeList.ToList());
            string t_videos = string.Format("{0}|{1}", "Video Files", videos);

            StringBuilder audios = CombineStr(AudioTypeList.ToList());
            string t_audios = string.Format("{0}|{1}", "Audio Files", audios);

            // The result has three description|pattern pairs, such as All Supported
            // Files|*.mp4;…*.mp3;…|Video Files|*.mp4;…|Audio Files|*.mp3;…, which is the layout
            // file dialog Filter strings use.
            string t_all = string.Format("{0}|{1}{2}", "All Supported Files", videos, audios);

            return string.Format("{0}|{1}|{2}", t_all, t_videos, t_audios);
        }
        private static StringBuilder CombineStr(List<string> source)
        {
            StringBuilder sbResult = new StringBuilder();
            source.ForEach(a =>
            {
                sbResult.Append("*");
                sbResult.Append(a);
                sbResult.Append(";");
            });
            return sbResult;
        }
        /// <summary>
        /// Appends (1) until the path is free. With clip.mp4 and clip(1).mp4 present, the name clip
        /// and format mp4 give clip(1)(1).mp4. fileFormat is passed without its dot.
        /// </summary>
        public static string GetFileName(string exportPath, string  fileName, string fileFormat)
        {
           string newFileName = Path.Combine(exportPath, fileName + "." +  fileFormat);
            if (File.Exists(newFileName))
            {
                fileName += "(1)";
                return GetFileName(exportPath, fileName, fileFormat);
            }
            else
            {
                return newFileName;
            }            
        }
        public static FileType GetFileType(string fileFormat)
        {
            var fileType = FileType.未知;

            // An empty or unknown extension leaves FileType.未知, and a null fileFormat throws.
            if (VideoTypeList.Contains(fileFormat.ToLower()))
            {
                fileType = FileType.Video;
            }
            else if (AudioTypeList.Contains(fileFormat.ToLower()))
            {
                fileType = FileType.Audio;
            }
            return fileType;
        }
        /// <summary>
        /// 文件夹下所有文件
        /// </summary>
        /// <param name="directory"></param>
        /// <param name="list"></param>
        public static void GetFiles(string directory, ref List<string> list)
        {
            DirectoryInfo di = new DirectoryInfo(directory);//获得目录下的所有文件
            foreach (var fs in di.GetFiles())
            {
                var fileType = GetFileType(Path.GetExtension(fs.FullName));//文件格式是否支持
                if (fileType != FileType.未知)
                    list.Add(fs.FullName);
            }
            foreach (var da in di.GetDirectories())
            {
                GetFiles(da.FullName, ref list);//递归遍历所有文件
            }
        }


    }

}
