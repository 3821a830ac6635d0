using System.Collections.Generic;

namespace VideoEditor.Model
{
    /// <summary>
    /// A command for the conversion server: {"Action":[{"Command":..,"Content":..}, ...]}.
    /// </summary>
    public class JsonModelBase : IJsonObject
    {
        public List<JsonActionBase> Action { get; set; } = new List<JsonActionBase>();
    }
}
