/*
 * Checks XMLHelper's settings in the cache folder: a new helper copies the Configs files there,
 * writes them with a UTF-8 byte-order mark, and rereads them on each Get, keeping the last good
 * object when a file no longer parses. Format settings come from the application folder.
 */
using System.IO;
using System.Linq;
using VideoEditor.Bll;
using VideoEditor.Bll.Common;
using VideoEditor.Model;
using Xunit;

namespace Tests
{
    public class SettingsTests
    {
        [Fact]
        public void SettingsAreCopiedToTheCacheWrittenAndReadBack()
        {
            string cached = Path.Combine(PathUtils.CachePath, "Configs");
            // Deleting the cached Configs first proves the constructor copies them anew.
            if (Directory.Exists(cached))
                Directory.Delete(cached, true);
            var helper = new XMLHelper();
            string system = Path.Combine(cached, "SystemConfig.xml");
            string export = Path.Combine(cached, "Export", "ExportConfig.xml");
            Assert.True(File.Exists(system));
            Assert.True(File.Exists(export));

            Assert.True(helper.SetSystemConfig(new SystemConfig()));
            Assert.True(helper.SetExportConfig(new ExportConfig()));
            var bom = new byte[] { 0xEF, 0xBB, 0xBF };
            Assert.Equal(bom, File.ReadAllBytes(system).Take(3));
            Assert.Equal(bom, File.ReadAllBytes(export).Take(3));

            var heldExport = helper.exportConfig;
            Assert.NotSame(heldExport, helper.GetExportConfig());
            var held = helper.systemConfig;
            var read = helper.GetSystemConfig();
            Assert.NotSame(held, read);

            // A truncated file cannot be parsed, so GetSystemConfig returns the object it read
            // last.
            File.WriteAllText(system, "<SystemConfig");
            Assert.Same(read, helper.GetSystemConfig());
        }

        [Fact]
        public void FormatSettingsAreReadFromTheApplicationFolder()
        {
            var helper = SingletonBase<XMLHelper>.Instance;
            var mp4 = helper.GetVideoFormatConfig("MP4");
            // Only a format read from its file is kept.
            Assert.Same(mp4, helper.GetVideoFormatConfig("MP4"));
            // An unknown format is rebuilt on every call instead of being kept.
            Assert.NotSame(helper.GetVideoFormatConfig("NoSuchFormat"), helper.GetVideoFormatConfig("NoSuchFormat"));
        }
    }
}
