using System;
using System.Messaging;
using System.Runtime.Remoting.Messaging;

namespace Stage.Com.Extend
{
    /// <summary>
    /// Windows MSMQ 队列方案
    /// <example>
    /// IQueue msmq = QueueReposity.Current;
    ///你也可以这样实现
    ///
    /// var type = "PemMngApi";
    /// QRabbitMQ qRedisMq = QRabbitMQ.Current;
    /// msmq.ConfPath = $"/www/web/Conf/{type}.xml";
    /// msmq.ConfParentNodeName = "RabbitMQ";
    /// msmq.Create();
    /// </example>
    /// </summary>
    public class QMsmq : PublicClass.ConfClass<QMsmq>, IQueue, IDisposable
    {
        /// <summary>
        /// Stays null until Create runs. Total, Read and Write throw until then, and Dispose sets
        /// it back to null.
        /// </summary>
        private MessageQueue _msmq = null;

        /// <summary>
        /// 创建队列
        /// </summary>
        public void Create()
        {
            // ApiUrl from the config node holds the MSMQ queue path.
            if (string.IsNullOrWhiteSpace(ApiUrl))
            {
                throw new Exception("创建Msmq队列需要指定队列：path");
            }

            // Creates the queue when it does not exist yet, otherwise opens the existing queue;
            // either way a handle already held is reused.
            _msmq = !MessageQueue.Exists(ApiUrl) ? (_msmq ?? MessageQueue.Create(ApiUrl)) : (_msmq ?? new MessageQueue(ApiUrl));

            //队列初始化
            _msmq.Formatter = new XmlMessageFormatter(new Type[] { typeof(string) });
        }

        /// <summary>
        /// 消息总数
        /// </summary>
        /// <param name="name">队列名称</param>
        /// <returns></returns>
        public long Total(string name = "MSMQ_01")
        {
            if (_msmq == null)
            {
                throw new Exception("请先创建队列");
            }

            // Copies every message into an array to count them, so the cost grows with queue
            // length.
            return _msmq.GetAllMessages().Length;
        }

        /// <summary>
        /// 读消息
        /// </summary>
        /// <param name="name">队列名称</param>
        /// <returns></returns>
        public Message Read(string name = "MSMQ_01")
        {            
            try
            {
                if (_msmq == null)
                {
                    throw new Exception("请先创建队列");
                }

                // Blocks up to 60 seconds. An empty queue then throws MessageQueueException,
                // rethrown here with only its message.
                return _msmq.Receive(TimeSpan.FromSeconds(60));
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// 写消息
        /// </summary>
        /// <param name="content">消息</param>
        /// <param name="name">队列名称</param>
        /// <returns></returns>
        public bool Write(string content, string name = "MSMQ_01")
        {
            try
            {
                if (_msmq == null)
                {
                    throw new Exception("请先创建队列");
                }

                if (string.IsNullOrWhiteSpace(content))
                {
                    throw new Exception("content不能为空");
                }

                var message = new Message();
                message.Body = content;
                // The name argument only labels the message. The message always goes to the queue
                // opened in Create.
                message.Label = name;

                _msmq.Send(message);
                return true;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            if (_msmq != null)
            {
                _msmq.Close();
                _msmq.Dispose();
                _msmq = null;
            }
        }
    }
}
