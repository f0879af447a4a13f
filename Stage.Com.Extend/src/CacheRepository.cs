/*
 * Creates a cache object by reflection, picking the class in this assembly whose name matches the
 * requested cache type.
 */
using System;
using System.Reflection;

namespace Stage.Com.Extend
{
    /// <summary>
    /// 缓存仓库,仓储模式
    /// </summary>
    public class CacheRepository
    {
        /// <summary>
        /// 设置当前缓存类型
        /// </summary>
        /// <param name="cacheType">缓存类型</param>
        /// <returns></returns>
        public static BaseCache Current(CacheType cacheType = CacheType.RedisCache)
        {
            var type = typeof(BaseCache);
            string name = type.FullName;
            string ns = name.Substring(0, name.LastIndexOf('.') + 1);
            // The lookup ignores case; an unknown name or a type that is not a BaseCache makes the
            // method return null.
            return Assembly.GetExecutingAssembly().CreateInstance(ns + cacheType.ToString(), true) as BaseCache;
        }
    }
}
