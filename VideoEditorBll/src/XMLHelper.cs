/*
 * Loads and saves the editor's XML configuration with XmlSerializer. On construction it copies the
 * shipped Configs folder from the application directory into the per-user cache, and the export
 * and system configs are then read from and written to that cache copy. Per-format video settings
 * are read from the application directory and kept in a dictionary after their first successful
 * load. Read failures are logged and fall back to the last loaded or default object, and write
 * failures are logged and reported as false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using VideoEditor.Bll.Common;
using VideoEditor.Model;
using VideoEditor.Model.Convert;

namespace VideoEditor.Bll
{
    public class XMLHelper : SingletonBase<XMLHelper>
    {
        /// <summary>
        /// These fields hold the last successfully read configs. The setters do not change them, so
        /// a value saved through a setter appears here only after the next Get call.
        /// </summary>
        public ExportConfig exportConfig = new ExportConfig();
        public SystemConfig systemConfig = new SystemConfig();
        Dictionary<string, object> VideoFormatConfigs = new Dictionary<string, object>();

        /// <summary>
        /// Both paths depend on PathUtils.CachePath, so the PathUtils static setup runs before
        /// these fields are set.
        /// </summary>
        static string _ExportConfigPath = System.IO.Path.Combine(PathUtils.CachePath, "Configs\\Export\\ExportConfig.xml");
        static string _SystemConfigPath = System.IO.Path.Combine(PathUtils.CachePath, "Configs\\SystemConfig.xml");
        /// <summary>
        /// The copy runs first so the cache files exist before any Get call. Cached files are
        /// overwritten only when the shipped file is newer.
        /// </summary>
        public XMLHelper()
        {
            this.CheckConfigXML();
        }

        /// <summary>
        /// Lookup is by exact name, and for formatName mp4 the file is
        /// AppPath\Configs\Export\mp4.xml. A missing or unreadable file returns a new default
        /// VideoFormatConfig that is not cached, so the file is tried again on the next call.
        /// </summary>
        public VideoFormatConfig GetVideoFormatConfig(string formatName)
        {
            if (this.VideoFormatConfigs.Keys.Contains(formatName))
                return (VideoFormatConfig)this.VideoFormatConfigs[formatName];

            var formatconfig = new VideoFormatConfig();
            try
            {
                string confPath = Path.Combine(PathUtils.AppPath, "Configs\\Export\\" + formatName + ".xml");
                if (File.Exists(confPath))
                {
                    using (FileStream serfs = new FileStream(confPath, FileMode.Open, FileAccess.Read))
                    {
                        System.Xml.Serialization.XmlSerializer deserializer
                            = new System.Xml.Serialization.XmlSerializer(typeof(VideoFormatConfig));
                        formatconfig = (VideoFormatConfig)deserializer.Deserialize(serfs);
                        VideoFormatConfigs[formatName] = formatconfig;
                    }
                }
            }
            catch (Exception ex)
            {
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Exception, "Read " + formatName + ".xml Faied:" + ex.ToString());
            }
            return formatconfig;
        }
        /// <summary>
        /// 获取数据
        /// </summary>
        public ExportConfig GetExportConfig()
        {
            try
            {
                using (FileStream serfs = new FileStream(_ExportConfigPath, FileMode.Open, FileAccess.Read))
                {
                    System.Xml.Serialization.XmlSerializer deserializer
                        = new System.Xml.Serialization.XmlSerializer(typeof(ExportConfig));
                    // If the read fails, the field keeps its previous value, and that value is
                    // returned.
                    exportConfig = (ExportConfig)deserializer.Deserialize(serfs);
                }
            }
            catch (Exception ex)
            {
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Exception, "Read exportxml Faied:" + ex.ToString());
            }
            return exportConfig;
        }
        public SystemConfig GetSystemConfig()
        {
            try
            {
                using (FileStream serfs = new FileStream(_SystemConfigPath, FileMode.Open, FileAccess.Read))
                {
                    System.Xml.Serialization.XmlSerializer deserializer
                        = new System.Xml.Serialization.XmlSerializer(typeof(SystemConfig));
                    // Same fallback as GetExportConfig: a failed read leaves the field and the
                    // returned value unchanged.
                    systemConfig = (SystemConfig)deserializer.Deserialize(serfs);
                }
            }
            catch (Exception ex)
            {
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Exception, "Read systemconfigxml Faied:" + ex.ToString());
            }
            return systemConfig;
        }
        public bool SetSystemConfig(SystemConfig systemConfig)
        {
            try
            {
                string strXML = string.Empty;
                using (var stream = new MemoryStream())
                {
                    // The in-memory text is UTF-8 without a byte order mark. The file itself is
                    // written by a StreamWriter using Encoding.UTF8, which emits one.
                    var _settings = new XmlWriterSettings()
                    {
                        Encoding = new UTF8Encoding(false),
                        Indent = true
                    };
                    using (var writer = XmlWriter.Create(stream, _settings))
                    {
                        var serializer = new System.Xml.Serialization.XmlSerializer(systemConfig.GetType());
                        serializer.Serialize(writer, systemConfig);
                        strXML = Encoding.UTF8.GetString(stream.ToArray());
                    }
                }
                // This overwrites the whole file, and the Configs folder must already exist, which
                // the constructor's copy normally provides.
                using (StreamWriter writer = new StreamWriter(_SystemConfigPath, false, Encoding.UTF8))
                {
                    writer.Write(strXML);
                }
            }
            catch (Exception ex)
            {
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Exception, "Write systemConfigxml Faied:" + ex.ToString());
                return false;
            }
            return true;
        }
        /// <summary>
        /// Takes the same steps as SetSystemConfig, but targets the export config file.
        /// </summary>
        public bool SetExportConfig(ExportConfig exportConfig)
        {
            try
            {
                string strXML = string.Empty;
                using (var stream = new MemoryStream())
                {
                    var _settings = new XmlWriterSettings()
                    {
                        Encoding = new UTF8Encoding(false),
                        Indent = true
                    };
                    using (var writer = XmlWriter.Create(stream, _settings))
                    {
                        var serializer = new System.Xml.Serialization.XmlSerializer(exportConfig.GetType());
                        serializer.Serialize(writer, exportConfig);
                        strXML = Encoding.UTF8.GetString(stream.ToArray());
                    }
                }
                using (StreamWriter writer = new StreamWriter(_ExportConfigPath, false, Encoding.UTF8))
                {
                    writer.Write(strXML);
                }
            }
            catch (Exception ex)
            {
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Exception, "Write exportxml Faied:" + ex.ToString());
                return false;
            }
            return true;
        }
        public void CheckConfigXML()
        {
            // A failed copy is logged inside CopyFolder and not reported here, and later reads
            // then fall back to their defaults.
            FileSystem.CopyFolder(Path.Combine(PathUtils.AppPath, "Configs"), Path.Combine(PathUtils.CachePath, "Configs"));
        }

    }
}
