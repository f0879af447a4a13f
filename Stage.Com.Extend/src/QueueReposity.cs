using System.Runtime.Remoting.Messaging;

namespace Stage.Com.Extend
{
    /// <summary>
    /// 队列操作仓储基类
    /// 实现队列构造器的崭新
    /// </summary>
    /// <example>  
    /// IQueue iQueue = QueueReposity.Current;
    /// </example>
    /// <typeparam name="T"></typeparam>
    public class QueueReposity<T> where T : class,IQueue,new()
    {      
        /// <summary>
        /// 当前队列
        /// </summary>
        public static IQueue Current
        {
            // Returns the same shared instance as T.Current, so settings changed through either
            // one are seen by both.
            get { return PublicClass.ConfClass<T>.Current; }         
        }
    }
}
