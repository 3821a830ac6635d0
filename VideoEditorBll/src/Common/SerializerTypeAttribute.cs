using System;

namespace VideoEditor.Bll.Common
{
    /// <summary>
    /// Names the format an ISerializer writes, so SerializerFactory can find it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class SerializerTypeAttribute : Attribute
    {
        public SerializerProviderType ProviderType { get; private set; }

        public SerializerTypeAttribute(SerializerProviderType providerType)
        {
            ProviderType = providerType;
        }
    }
}
