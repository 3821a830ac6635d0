/*
 * Gives each IJsonObject a ToJSON method that serializes it with the factory's Json serializer.
 */
using VideoEditor.Bll.Factory;
using VideoEditor.Model;

namespace VideoEditor.Bll.Common
{
    public static class JsonObjectExtensions
    {
        public static string ToJSON(this IJsonObject obj)
        {
            return SerializerFactory.GetSerilizer(SerializerProviderType.Json).Serialize(obj);
        }
    }
}
