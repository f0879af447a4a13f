using System;
using System.Collections.Generic;

namespace Stage.Com.Extend
{
    /// <summary>
    /// 缓存类型: each member is the name of a BaseCache class of this namespace, which
    /// CacheRepository.Current creates.
    /// </summary>
    public enum CacheType
    {
        RedisCache
    }

    /// <summary>
    /// 缓存基类: a cache system overrides the members it supports; the others throw
    /// NotSupportedException.
    /// </summary>
    public class BaseCache
    {
        /// <summary>
        /// 获取缓存, null when the key is missing or expired. Values are stored as JSON, so
        /// isJson does not change how a value reads back.
        /// </summary>
        public virtual T GetCache<T>(string key, bool isJson = true) where T : class
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 设置缓存, expiring after the given minutes
        /// </summary>
        public virtual bool SetCache<T>(string key, T value, int minutes, bool isJson = true) where T : class
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 延长缓存时间: the key now expires the given minutes from now
        /// </summary>
        public virtual bool AddExpire(string key, int minutes)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 删除缓存
        /// </summary>
        public virtual bool Remove(string key)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 获取hash表的全部值
        /// </summary>
        public virtual List<string> GetHashValues(string hashId)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 设置hash表的值, the whole hash expiring after the given minutes
        /// </summary>
        public virtual bool SetHashCache<T>(string hashId, string key, T value, int minutes) where T : class
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 获取hash表的值, null when the field is missing
        /// </summary>
        public virtual T GetHashValue<T>(string hashId, string key) where T : class
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 加入队列(list的末尾)
        /// </summary>
        public virtual bool SetQueueOnList(string listId, string value)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 队列长度
        /// </summary>
        public virtual long GetListCount(string listId)
        {
            throw new NotSupportedException();
        }
    }
}
