using System;
using System.Runtime.Remoting.Messaging;

namespace Stage.Com.Extend
{
    /// <summary>
    /// 对象扩展
    /// </summary>
    public static class PublicClassExtensions
    {
        /// <summary>
        /// 作用域为访问同一线程
        /// </summary>
        /// <typeparam name="TService"></typeparam>
        /// <param name="designPattern"></param>
        /// <returns></returns>
        public static TService Scoped<TService>(this PublicClass.DesignPattern designPattern) where TService : class, new()
        {
            //每个线程独有变量，效率高，安全性好。利用线程隔离，不加锁
            var serviceKey = typeof(TService).FullName;
            // Keyed by the full type name, within the current call context, so no lock is
            // needed.
            var data = CallContext.GetData(serviceKey) as TService;
            if (null == data)
            {
                // Created once per context and returned again by later calls in the same context.
                data = Activator.CreateInstance<TService>();
                CallContext.SetData(serviceKey, data);
            }

            return data;
        }

        /// <summary>
        /// 连接有限资源，提高并发性能，整个进程共享同一个实例
        /// </summary>
        /// <typeparam name="TService"></typeparam>
        /// <param name="designPattern"></param>
        /// <returns></returns>
        public static TService Singleton<TService>(this PublicClass.DesignPattern designPattern) where TService : class, new()
        {
            // Returns the shared instance held in ConfClass<TService>.Current. It is the same
            // object that the queue classes' Current and QueueReposity<T>.Current return.
            return PublicClass.ConfClass<TService>.Current;
        }

        /// <summary>
        /// 为每一次请求创建一个独一无二的实例
        /// </summary>
        /// <typeparam name="TService"></typeparam>
        /// <typeparam name="TImplementation"></typeparam>
        /// <param name="designPattern"></param>
        /// <returns></returns>
        public static TService Transient<TService, TImplementation>(this PublicClass.DesignPattern designPattern) where TService : class where TImplementation : class, TService, new()
        {
            //效率差，但安全效率高
            return Activator.CreateInstance<TImplementation>();
        }
    }
}
