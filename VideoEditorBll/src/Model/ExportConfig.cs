namespace VideoEditor.Model
{
    /// <summary>
    /// Export settings, kept in Configs\Export\ExportConfig.xml.
    /// </summary>
    public class ExportConfig
    {
    }
}
