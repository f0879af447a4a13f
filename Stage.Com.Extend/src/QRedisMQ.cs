/*
 * Treats a Redis list as a queue behind the IQueue calls. Create builds one client from host
 * ApiUrl, port ApiKey and password UserPwd, loaded from the config node named QRedisMQ; Write adds
 * items to the list named by name, Read removes them and Total gives its length. Every call before
 * Create throws, and Dispose releases the client so Create can build a new one.
 */
using ServiceStack.Redis;
using System;
using System.Messaging;
using System.Runtime.Remoting.Messaging;

namespace Stage.Com.Extend
{
    /// <summary>
    /// Reids队列方案
    /// <example>
    /// QRedisMQ msmq = QRedisMQ.Current; //模块建议根据域名，使用不同的队列操作对象
    ///你也可以这样实现
    ///
    /// var type = "PemMngApi";
    /// QRedisMQ qRedisMq = QRedisMQ.Current;
    /// msmq.ConfPath = $"/www/web/Conf/{type}.xml";
    /// msmq.ConfParentNodeName = "RedisMQ";
    /// msmq.Create();
    /// </example>
    /// </summary>
    public class QRedisMQ : PublicClass.ConfClass<QRedisMQ>, IQueue, IDisposable
    {
        private IRedisClient redis = null;

        /// <summary>
        /// 创建队列
        /// </summary>
        public void Create()
        {
            if (string.IsNullOrWhiteSpace(ApiUrl) || string.IsNullOrWhiteSpace(UserPwd))
            {
                throw new Exception("创建QRedisMQ队列需要指定队列：ApiUrl,UserPwd");
            }

            // A blank port defaults to 6379 and is written back to ApiKey; a non-numeric value
            // makes the next line throw FormatException.
            ApiKey = string.IsNullOrWhiteSpace(ApiKey) ? "6379" : ApiKey;
            // Uses database 0; an existing client is reused, so later changes to the settings need
            // Dispose first.
            redis = redis ?? new RedisClient(ApiUrl, Convert.ToInt32(ApiKey), UserPwd, 0L);
        }

        /// <summary>
        /// 消息总数
        /// </summary>
        /// <param name="name">队列名称</param>
        /// <returns></returns>
        public long Total(string name = "Redis_01")
        {
            if (redis == null)
            {
                throw new Exception("请先创建队列连接");
            }

            if (string.IsNullOrWhiteSpace(name))
            {
                throw new Exception("name不能为空");
            }

            // A list that does not exist counts as 0.
            return redis.GetListCount(name);
        }

        /// <summary>
        /// 读消息
        /// </summary>
        /// <param name="name">队列名称</param>
        /// <returns></returns>
        public Message Read(string name = "Redis_01")
        {                   
            if (redis == null)
            {
                throw new Exception("请先创建队列连接");
            }

            if (string.IsNullOrWhiteSpace(name))
            {
                throw new Exception("name不能为空");
            }

            var message = new Message();       

            try
            {
                message.Label = name;
                // Together with EnqueueItemOnList in Write this takes the oldest item first.
                var body = redis.DequeueItemFromList(name);
                // An empty list gives no item, and a whitespace-only item, already removed from
                // the list, is treated the same: the message comes back with only its label.
                if (string.IsNullOrWhiteSpace(body))
                {
                    return message;
                }
                message.Body = body;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            return message;
        }

        /// <summary>
        /// 写消息
        /// </summary>
        /// <param name="content">消息</param>
        /// <param name="name">队列名称</param>
        /// <returns></returns>
        public bool Write(string content, string name = "Redis_01")
        {
            if (redis == null)
            {
                throw new Exception("请先创建队列连接");
            }

            if (string.IsNullOrWhiteSpace(content)|| string.IsNullOrWhiteSpace(name))
            {
                throw new Exception("content和name不能为空");
            }
            
            // Always returns true; a failed write throws instead.
            redis.EnqueueItemOnList(name, content);
            return true;
        }
       

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            if (redis != null)
            {
                redis.Dispose();
                redis = null;
            }
        }
    }
}
