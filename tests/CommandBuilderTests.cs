/*
 * Checks that CommandBuilder writes a command as a JSON object holding an Action array, each entry
 * carrying a numeric Command and its Content.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VideoEditor.Bll.Factory;
using VideoEditor.Model;
using Xunit;

namespace Tests
{
    public class CommandBuilderTests
    {
        [Fact]
        public void CommandsAreActionListsWithTheirContent()
        {
            // A single command yields exactly one action whose Content is an empty object, not
            // null.
            var single = (JArray)JObject.Parse(CommandBuilder.BuildCommand(MovieCommand.CloseServer))["Action"];
            Assert.Single(single);
            Assert.Equal((int)MovieCommand.CloseServer, (int)single[0]["Command"]);
            Assert.Equal("{}", single[0]["Content"].ToString(Formatting.None));

            // A null content also becomes {}, while an object content keeps its properties.
            var actions = new List<IAction>
            {
                new JsonActionBase(MovieCommand.CloseServer, null),
                new JsonActionBase(MovieCommand.CloseServer, new { Path = "a.mp4" })
            };
            var multi = (JArray)JObject.Parse(CommandBuilder.BuildMultActionCommand(actions))["Action"];
            Assert.Equal(2, multi.Count);
            Assert.Equal("{}", multi[0]["Content"].ToString(Formatting.None));
            Assert.Equal("a.mp4", (string)multi[1]["Content"]["Path"]);

            // A null action list gives an empty string rather than a command.
            Assert.Equal("", CommandBuilder.BuildMultActionCommand(null));
        }
    }
}
