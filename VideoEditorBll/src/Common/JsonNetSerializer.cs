/*
 * JSON serializer built on Newtonsoft JsonConvert, tagged Json for lookup by serializer factory.
 */
using Newtonsoft.Json;

namespace VideoEditor.Bll.Common
{
    [SerializerType(SerializerProviderType.Json)]
    public class JsonNetSerializer : ISerializer
    {
        public string Serialize(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }
    }
}
