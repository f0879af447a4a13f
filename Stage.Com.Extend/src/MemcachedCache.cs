namespace Stage.Com.Extend
{
    /// <summary>
    /// Memcached缓存系统
    /// </summary>
    public class MemcachedCache : BaseCache
    {
        /// <summary>
        /// 默认构造
        /// </summary>
        public MemcachedCache()
        {

        }
    }
}
