/*
 * Exposes a RabbitMQ connection through the IQueue calls. Create opens one connection to host
 * ApiUrl and port ApiKey, values loaded from the config node named QRabbitMQ, and Total, Read and
 * Write each open and close their own channel on it. Each of those three throws until Create has
 * run, and Dispose drops the connection so a later Create can open a new one.
 */
using System;
using System.Messaging;
using System.Runtime.Remoting.Messaging;
using System.Text;
using RabbitMQ.Client;

namespace Stage.Com.Extend
{
    /// <summary>
    /// RabbitMQ队列方案
    /// <example>
    /// QRabbitMQ msmq = QRabbitMQ.Current; //模块建议根据域名，使用不同的队列操作对象
    ///你也可以这样实现
    ///
    /// var type = "PemMngApi";
    /// QRabbitMQ qRabbitMQ = QRabbitMQ.Current;
    /// msmq.ConfPath = $"/www/web/Conf/{type}.xml";
    /// msmq.ConfParentNodeName = "RabbitMQ";
    /// msmq.Create();
    /// </example>
    /// </summary>
    public class QRabbitMQ : PublicClass.ConfClass<QRabbitMQ>, IQueue, IDisposable
    {
        private IConnection con = null;

        /// <summary>
        /// 创建队列
        /// </summary>
        public void Create()
        {
            if (string.IsNullOrWhiteSpace(ApiUrl) || string.IsNullOrWhiteSpace(ApiKey))
            {
                throw new Exception("创建RabbitMq队列需要指定队列：HostName和Port");
            }

            try
            {
                // ApiKey must hold a number, e.g. "5672" gives port 5672; anything else throws
                // FormatException, which is rethrown below with only its message.
                var factory = new ConnectionFactory() { HostName = ApiUrl, Port = Convert.ToInt32(ApiKey) };
                // An existing connection is kept, so host or port changes take effect only after
                // Dispose.
                con = con ?? factory.CreateConnection();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// 消息总数
        /// </summary>
        /// <param name="name">队列名称</param>
        /// <returns></returns>
        public long Total(string name = "RabbitMQ_01")
        {
            if (con == null)
            {
                throw new Exception("请先创建队列连接");
            }
            using (var channel = con.CreateModel())
            {
                return channel.MessageCount(name);
            }
        }

        /// <summary>
        /// 读消息
        /// </summary>
        /// <param name="name">队列名称</param>
        /// <returns></returns>
        public Message Read(string name = "RabbitMQ_01")
        {
            if (con == null)
            {
                throw new Exception("请先创建队列连接");
            }

            if (string.IsNullOrWhiteSpace(name))
            {
                throw new Exception("name不能为空");
            }

            var message = new Message();
            message.Label = name;
            message.Formatter = new XmlMessageFormatter(new Type[] { typeof(string) });

            using (var channel = con.CreateModel())
            {
                // With autoAck true the broker drops the message as soon as it is fetched, even if
                // the caller then fails to process it.
                var result = channel.BasicGet(name, true);
                if (result == null)
                {
                    // An empty queue returns the message with only its label set; callers tell
                    // this apart by the missing body.
                    return message;
                }
                var body = result.Body;
                // Decoded as UTF-8, matching the encoding Write uses.
                message.Body = Encoding.UTF8.GetString(body);
            }
            return message;
        }

        /// <summary>
        /// 写消息
        /// </summary>
        /// <param name="content">消息</param>
        /// <param name="name">队列名称</param>
        /// <returns></returns>
        public bool Write(string content, string name = "RabbitMQ_01")
        {
            if (con == null)
            {
                throw new Exception("请先创建队列连接");
            }

            if (string.IsNullOrWhiteSpace(content) || string.IsNullOrWhiteSpace(name))
            {
                throw new Exception("content和name不能为空");
            }

            using (var channel = con.CreateModel())
            {
                // Declares a non-durable, non-exclusive, non-auto-delete queue; repeating this is
                // harmless with the same settings, but fails against a queue declared otherwise.
                channel.QueueDeclare(name, false, false, false, null);
                var body = Encoding.UTF8.GetBytes(content);
                // The empty exchange name is the default exchange, which routes by the queue name
                // passed as routing key.
                channel.BasicPublish(string.Empty, name, null, body);
                return true;
            }
        }


        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            if (con != null)
            {
                con.Close();
                con.Dispose();
                con = null;
            }
        }
    }
}
