namespace VideoEditor.Model.Convert
{
    /// <summary>
    /// Settings of one export format, kept in Configs\Export\&lt;format name&gt;.xml.
    /// </summary>
    public class VideoFormatConfig
    {
    }
}
