/*
 * Creates a cache object by reflection from a CacheType value, looking for a same-named class in
 * BaseCache's namespace.
 */
using System;
using System.Net.Http;
using System.Reflection;

namespace WeldaRex.SDK.Extend
{
    public class CacheRepository
    {
        public static BaseCache Current(CacheType cacheType = CacheType.RedisCache)
        {
            Type bCache = typeof(BaseCache);
            string fullName = bCache.FullName;
            string nameSpace = fullName.Substring(0, fullName.LastIndexOf('.') + 1);
            // The name match ignores case; a type that isn't found or isn't a BaseCache gives
            // null.
            return (Assembly.GetExecutingAssembly().CreateInstance(nameSpace + cacheType.ToString(), true)) as BaseCache;
        }

    }
}
