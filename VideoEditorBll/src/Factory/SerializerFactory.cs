/*
 * Finds serializer implementations by reflection and hands out one shared instance per
 * SerializerProviderType. The static constructor collects the concrete ISerializer types in this
 * assembly that carry SerializerTypeAttribute. GetSerilizer creates the matching one on the first
 * request and caches it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using VideoEditor.Bll.Common;

namespace VideoEditor.Bll.Factory
{
    public static class SerializerFactory
    {
        private static Dictionary<SerializerProviderType, ISerializer> _cache;
        private static List<Type> _typesCache;

        static SerializerFactory()
        {
            _cache = new Dictionary<SerializerProviderType, ISerializer>();
            _typesCache = new List<Type>();
            var asm = Assembly.GetExecutingAssembly();
            var types = asm.GetTypes().Where(t => !t.IsAbstract
                                                  && typeof(ISerializer).IsAssignableFrom(t)
                                                  && t.GetCustomAttribute(typeof(SerializerTypeAttribute)) != null);
            if (types == null)
            {
                return;
            }
            _typesCache.AddRange(types);
        }

        /// <summary>
        /// 获取序列化对象方法
        /// </summary> 
        public static ISerializer GetSerilizer(SerializerProviderType sType)
        {
            ISerializer serializer = null;
            // A null result is cached as well, so a missing provider is logged only on the first
            // request and later calls return null directly.
            if (!_cache.TryGetValue(sType, out serializer))
            {
                serializer = GetObj(sType);
                _cache[sType] = serializer;
            }
            return serializer;
        }

        /// <summary>
        /// 获取序列化对象方法
        /// </summary> 
        private static ISerializer GetObj(SerializerProviderType sType)
        {
            if (_typesCache == null || _typesCache.Count == 0)
            {
                return null;
            }
            // If two types declare the same ProviderType, the first one returned by GetTypes wins.
            var matchType = _typesCache.FirstOrDefault(type => (type.GetCustomAttribute(typeof(SerializerTypeAttribute)) as SerializerTypeAttribute).ProviderType == sType);
            if (matchType == null)
            {
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Error, "The type is：" + sType.ToString() + " serializer is not find");
                return null;
            }
            // Activator.CreateInstance needs a public parameterless constructor and throws without
            // one, and that exception is not caught here.
            var serializeObj = Activator.CreateInstance(matchType) as ISerializer;

            if (serializeObj == null)
            {
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Error, "The type is：" + sType.ToString() + " serializer is not find");
            }
            return serializeObj;
        }
    }
}
