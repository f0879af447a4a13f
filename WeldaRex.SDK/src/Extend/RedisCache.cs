using System;
using System.Configuration;
using Newtonsoft.Json;
using StackExchange.Redis;

namespace WeldaRex.SDK.Extend
{
    /// <summary>
    /// 缓存类型: each member is the name of a BaseCache class of this namespace.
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
        /// null when the key is missing or expired; values are JSON, whatever isJson says.
        /// </summary>
        public virtual T GetCache<T>(string key, bool isJson = true) where T : class
        {
            throw new NotSupportedException();
        }

        public virtual bool SetCache<T>(string key, T value, int minutes, bool isJson = true) where T : class
        {
            throw new NotSupportedException();
        }

        public virtual bool AddExpire(string key, int minutes)
        {
            throw new NotSupportedException();
        }

        public virtual bool Remove(string key)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Redis缓存: the server is the appSettings entry RedisConnection, by default localhost:6379.
    /// </summary>
    public class RedisCache : BaseCache
    {
        private static readonly Lazy<ConnectionMultiplexer> connection = new Lazy<ConnectionMultiplexer>(() =>
            ConnectionMultiplexer.Connect(ConfigurationManager.AppSettings["RedisConnection"] ?? "localhost:6379"));

        private IDatabase Db { get { return connection.Value.GetDatabase(); } }

        public override T GetCache<T>(string key, bool isJson = true)
        {
            RedisValue value = Db.StringGet(key);
            return value.IsNullOrEmpty ? null : JsonConvert.DeserializeObject<T>(value);
        }

        public override bool SetCache<T>(string key, T value, int minutes, bool isJson = true)
        {
            return Db.StringSet(key, JsonConvert.SerializeObject(value), TimeSpan.FromMinutes(minutes));
        }

        public override bool AddExpire(string key, int minutes)
        {
            return Db.KeyExpire(key, TimeSpan.FromMinutes(minutes));
        }

        public override bool Remove(string key)
        {
            return Db.KeyDelete(key);
        }
    }
}
