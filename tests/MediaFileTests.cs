/*
 * Exercises FileOpration and FileSystem against throwaway folders under the temp path: the
 * open-dialog filter, extension-based typing, recursive file search, free-name generation,
 * timestamp-aware folder copying and numbered renaming. Each test builds its own GUID-named
 * folder, so runs do not see each other's files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VideoEditor.Bll.Common;
using VideoEditor.Model;
using Xunit;

namespace Tests
{
    public class MediaFileTests
    {
        static string NewFolder()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
        }

        [Fact]
        public void SupportedFilesAreFilteredTypedFoundAndNamed()
        {
            // The filter is pipe-separated label and pattern pairs, so even indexes are labels and
            // odd ones patterns; index 1 is the all-supported pattern list.
            string[] filter = FileOpration.GetFilter().Split('|');
            Assert.Equal(new[] { "All Supported Files", "Video Files", "Audio Files" }, new[] { filter[0], filter[2], filter[4] });
            Assert.Contains("*.mp4;", filter[1]);
            Assert.Contains("*.mp3;", filter[1]);

            // Extension matching ignores case; an unsupported extension gives 未知.
            Assert.Equal(FileType.Video, FileOpration.GetFileType(".MP4"));
            Assert.Equal(FileType.Audio, FileOpration.GetFileType(".mp3"));
            Assert.Equal(FileType.未知, FileOpration.GetFileType(".txt"));

            string folder = NewFolder();
            Directory.CreateDirectory(Path.Combine(folder, "sub"));
            File.WriteAllText(Path.Combine(folder, "a.mp4"), "");
            File.WriteAllText(Path.Combine(folder, "sub", "b.M4A"), "");
            File.WriteAllText(Path.Combine(folder, "notes.txt"), "");
            var files = new List<string>();
            // GetFiles walks subfolders and keeps only supported media whatever the extension's
            // case, so notes.txt is dropped.
            FileOpration.GetFiles(folder, ref files);
            Assert.Equal(new[] { "a.mp4", "b.M4A" }, files.Select(Path.GetFileName).OrderBy(f => f));

            // A taken name gets (1) inserted before the extension; a free name is returned as it
            // is.
            Assert.Equal(Path.Combine(folder, "a(1).mp4"), FileOpration.GetFileName(folder, "a", "mp4"));
            Assert.Equal(Path.Combine(folder, "c.mp4"), FileOpration.GetFileName(folder, "c", "mp4"));
        }

        [Fact]
        public void CopyFolderCopiesMissingAndNewerFilesOnly()
        {
            string source = NewFolder(), dest = NewFolder();
            Directory.CreateDirectory(Path.Combine(source, "sub"));
            File.WriteAllText(Path.Combine(source, "sub", "missing.xml"), "source");
            foreach (string name in new[] { "newer.xml", "older.xml" })
            {
                File.WriteAllText(Path.Combine(source, name), "source");
                File.WriteAllText(Path.Combine(dest, name), "dest");
            }
            File.SetLastWriteTimeUtc(Path.Combine(source, "newer.xml"), DateTime.UtcNow.AddHours(1));
            File.SetLastWriteTimeUtc(Path.Combine(source, "older.xml"), DateTime.UtcNow.AddHours(-1));

            // Missing files, including those in subfolders, are copied and a newer source
            // overwrites its target, while an older source leaves the destination file alone.
            Assert.True(FileSystem.CopyFolder(source, dest));
            Assert.Equal("source", File.ReadAllText(Path.Combine(dest, "sub", "missing.xml")));
            Assert.Equal("source", File.ReadAllText(Path.Combine(dest, "newer.xml")));
            Assert.Equal("dest", File.ReadAllText(Path.Combine(dest, "older.xml")));

            // A file in a subfolder that cannot be copied fails the whole copy.
            using (new FileStream(Path.Combine(source, "sub", "locked.xml"), FileMode.Create, FileAccess.Write, FileShare.None))
                Assert.False(FileSystem.CopyFolder(source, dest));
        }

        [Fact]
        public void ReNameFileTakesTheNextFreeNumber()
        {
            string folder = NewFolder();
            string first = Path.Combine(folder, "first.mp4"), second = Path.Combine(folder, "second.mp4");
            File.WriteAllText(first, "1");
            File.WriteAllText(second, "2");
            string clip = Path.Combine(folder, "clip.mp4");
            // Renaming to a free name moves the file and returns that same name.
            Assert.Equal(clip, FileSystem.ReNameFile(first, clip));
            Assert.False(File.Exists(first));

            // With clip.mp4 and clip(3).mp4 taken, the result is clip(4).mp4, one past the highest
            // number in use; clip(x).mp4 has no number and is ignored.
            File.WriteAllText(Path.Combine(folder, "clip(3).mp4"), "");
            File.WriteAllText(Path.Combine(folder, "clip(x).mp4"), "");
            Assert.Equal(Path.Combine(folder, "clip(4).mp4"), FileSystem.ReNameFile(second, clip));
            Assert.Equal("2", File.ReadAllText(Path.Combine(folder, "clip(4).mp4")));

            // Renaming a source that is already gone throws FileNotFoundException.
            Assert.Throws<FileNotFoundException>(() => FileSystem.ReNameFile(second, clip));
            // GetFileInfo gives null for an empty path or a missing file.
            Assert.Null(FileSystem.GetFileInfo(""));
            Assert.Null(FileSystem.GetFileInfo(second));
            Assert.NotNull(FileSystem.GetFileInfo(clip));
        }
    }
}
