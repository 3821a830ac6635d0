/*
 * Formats a serializer can be looked up by; only Json exists.
 */
namespace VideoEditor.Bll.Common
{
    public enum SerializerProviderType
    {
        Json
    }
}
