/*
 * Runs TestOpenDialog.exe under mono in a temp folder holding two media files, waits up to thirty
 * seconds for its Import Media window, types both full paths with xdotool and presses Return, then
 * expects the paths printed one per line. It needs an X display with xdotool.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace Tests
{
    public class OpenDialogTests
    {
        [Fact]
        public void TheChosenFilesArePrintedWithTheirFullPaths()
        {
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            string a = Path.Combine(folder, "a.mp4"), b = Path.Combine(folder, "b.mp3");
            File.WriteAllText(a, "");
            File.WriteAllText(b, "");
            // The exe is found next to the test assembly; the quotes keep spaces in its path
            // intact.
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TestOpenDialog.exe") + "\"")
            {
                WorkingDirectory = folder,
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            using (var dialog = Process.Start(start))
            {
                try
                {
                    var waited = Stopwatch.StartNew();
                    string window = XDoTool("search --onlyvisible --name \"Import Media\"");
                    // xdotool search prints nothing until a matching window exists, so an empty
                    // result means keep polling.
                    while (window == "" && waited.Elapsed < TimeSpan.FromSeconds(30))
                    {
                        Thread.Sleep(200);
                        window = XDoTool("search --onlyvisible --name \"Import Media\"");
                    }
                    Assert.NotEqual("", window);

                    // Full paths: Mono's dialog may open in the folder it used last.
                    XDoTool("type \"\\\"" + a + "\\\" \\\"" + b + "\\\"\"");
                    XDoTool("key Return");
                    // Output is read to the end before waiting, so a full output pipe cannot stall
                    // the child.
                    string output = dialog.StandardOutput.ReadToEnd();
                    Assert.True(dialog.WaitForExit(30000));
                    Assert.Equal(new[] { a, b }, output.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));
                }
                finally
                {
                    // A dialog still open after a failed assertion is killed so it does not
                    // outlive the test.
                    if (!dialog.HasExited)
                        dialog.Kill();
                }
            }
        }

        static string XDoTool(string arguments)
        {
            var start = new ProcessStartInfo("xdotool", arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            using (var xdotool = Process.Start(start))
            {
                // Trimming makes a search that finds no window return exactly an empty string.
                string output = xdotool.StandardOutput.ReadToEnd();
                xdotool.WaitForExit();
                return output.Trim();
            }
        }
    }
}
