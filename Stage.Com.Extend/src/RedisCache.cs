using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Newtonsoft.Json;
using StackExchange.Redis;

namespace Stage.Com.Extend
{
    /// <summary>
    /// Redis缓存系统: the server is the appSettings entry RedisConnection, by default
    /// localhost:6379. Values are stored as JSON. A list is kept under "List_" and its id, so that
    /// a hash and a list may have the same id.
    /// </summary>
    public class RedisCache : BaseCache
    {
        /// <summary>
        /// One connection for the process, opened on first use.
        /// </summary>
        private static readonly Lazy<ConnectionMultiplexer> connection = new Lazy<ConnectionMultiplexer>(() =>
            ConnectionMultiplexer.Connect(ConfigurationManager.AppSettings["RedisConnection"] ?? "localhost:6379"));

        private IDatabase Db { get { return connection.Value.GetDatabase(); } }

        public override T GetCache<T>(string key, bool isJson = true)
        {
            return Read<T>(Db.StringGet(key));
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

        public override List<string> GetHashValues(string hashId)
        {
            return Db.HashValues(hashId).Select(b => (string)b).ToList();
        }

        public override bool SetHashCache<T>(string hashId, string key, T value, int minutes)
        {
            Db.HashSet(hashId, key, JsonConvert.SerializeObject(value));
            return Db.KeyExpire(hashId, TimeSpan.FromMinutes(minutes));
        }

        public override T GetHashValue<T>(string hashId, string key)
        {
            return Read<T>(Db.HashGet(hashId, key));
        }

        public override bool SetQueueOnList(string listId, string value)
        {
            return Db.ListRightPush(ListKey(listId), value) > 0;
        }

        public override long GetListCount(string listId)
        {
            return Db.ListLength(ListKey(listId));
        }

        private static string ListKey(string listId)
        {
            return "List_" + listId;
        }

        private static T Read<T>(RedisValue value) where T : class
        {
            return value.IsNullOrEmpty ? null : JsonConvert.DeserializeObject<T>(value);
        }
    }
}
