namespace VideoEditor.Model
{
    /// <summary>
    /// Program settings, kept in Configs\SystemConfig.xml.
    /// </summary>
    public class SystemConfig
    {
    }
}
