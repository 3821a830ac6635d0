namespace VideoEditor.Model
{
    /// <summary>
    /// One action of a command: what the server is to do and the data it needs.
    /// </summary>
    public interface IAction
    {
        MovieCommand Command { get; }
        object Content { get; }
    }
}
