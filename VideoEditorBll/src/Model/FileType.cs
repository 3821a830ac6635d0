namespace VideoEditor.Model
{
    /// <summary>
    /// Kind of a media file, told by its extension; 未知 (unknown) marks an unsupported one.
    /// </summary>
    public enum FileType
    {
        未知,
        Video,
        Audio
    }
}
