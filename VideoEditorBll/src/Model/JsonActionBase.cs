/*
 * Plain settable action: a MovieCommand plus its content, one entry of a command's Action list.
 */
namespace VideoEditor.Model
{
    public class JsonActionBase : IAction
    {
        public MovieCommand Command { get; set; }
        public object Content { get; set; }

        public JsonActionBase(MovieCommand command, object content)
        {
            Command = command;
            Content = content;
        }
    }
}
