namespace VideoEditor.Model
{
    /// <summary>
    /// Marks a model that is sent to the conversion server as JSON.
    /// </summary>
    public interface IJsonObject
    {
    }
}
