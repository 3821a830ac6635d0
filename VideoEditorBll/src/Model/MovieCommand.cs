namespace VideoEditor.Model
{
    /// <summary>
    /// Commands sent to the conversion server; each is written into a command as its number.
    /// </summary>
    public enum MovieCommand
    {
        CloseServer
    }
}
