using System.Collections.Generic;
using System.Diagnostics;
using VideoEditor.Bll;
using VideoEditor.Bll.Factory;
using VideoEditor.Model;
using Xunit;

namespace Tests
{
    public class VideoEditorClientTests
    {
        [Fact]
        public void TheClientStartsTheServerTalksToItAndClosesIt()
        {
            IVideoEditorClient client = VideoEditorClient.DefaultContext;
            Assert.True(client.OpenNew("localhost", 7391));
            Assert.True(client.IsOpened);
            var server = Process.GetProcessById(((VideoEditorClient)client).m_pid);

            string command = CommandBuilder.BuildMultActionCommand(new List<IAction>());
            Assert.True(client.SendCommand(command));
            Assert.Equal("clip.mp4", client.GetProperty("clip.mp4"));
            Assert.Equal(42, client.GetFramePos("42"));
            Assert.True(client.VerifyExportCompleted(command));
            Assert.True(client.PlayControl(command));

            client.Close();
            Assert.True(server.WaitForExit(10000));
            Assert.True(client.IsClosed);
            Assert.False(client.SendCommand(command));
        }
    }
}
