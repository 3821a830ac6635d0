/*
 * Drives the shared client end to end: OpenNew starts a server process found through m_pid, each
 * request kind gets its answer, and Close makes that process exit. The server hands queries back,
 * so GetProperty returns its argument and GetFramePos gives the number it was sent.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using VideoEditor.Bll;
using VideoEditor.Bll.Factory;
using VideoEditor.Model;
using Xunit;

namespace Tests
{
    public class VideoEditorClientTests
    {
        [Fact]
        public async Task TheClientStartsTheServerTalksToItAndClosesIt()
        {
            IVideoEditorClient client = VideoEditorClient.DefaultContext;
            Assert.True(client.OpenNew("localhost", 7391));
            Assert.True(client.IsOpened);
            var server = Process.GetProcessById(((VideoEditorClient)client).m_pid);

            // An empty action list is still a command, which the server acknowledges with true.
            string command = CommandBuilder.BuildMultActionCommand(new List<IAction>());
            Assert.True(client.SendCommand(command));
            Assert.Equal("clip.mp4", client.GetProperty("clip.mp4"));
            Assert.Equal(42, client.GetFramePos("42"));
            Assert.True(client.VerifyExportCompleted(command));
            Assert.True(client.PlayControl(command));

            // A long request fills the server's console output and gives a reply longer than one
            // read; the next reply must not carry what is left of it.
            string longName = new string('x', 1 << 20);
            // Running on a task lets a hung exchange be cut off by killing the server after thirty
            // seconds.
            var longReply = Task.Run(() => client.GetProperty(longName));
            if (await Task.WhenAny(longReply, Task.Delay(30000)) != longReply)
                server.Kill();
            Assert.Equal(longName, await longReply);
            Assert.Equal("clip.mp4", client.GetProperty("clip.mp4"));

            client.Close();
            Assert.True(server.WaitForExit(10000));
            Assert.True(client.IsClosed);
            // Once closed, sending reports failure rather than throwing.
            Assert.False(client.SendCommand(command));
        }
    }
}
