/*
 * Adapts a Ninject resolution root to Web API's IDependencyScope. Lookups go to root, failures
 * return null or an empty list, and Dispose disposes root when it is disposable.
 * NinjectResolverContainer sets root to its kernel. Its BeginScope wraps a kernel block in a new
 * instance, so disposing that scope releases the block.
 */
namespace Stage.Api.Extend
{
    using System;
    using System.Collections.Generic;
    using System.Net.Http;
    using System.Web;
    using System.Web.Http;
    using Ninject;
    using Ninject.Syntax;
    using Ninject.Parameters;
    using System.Web.Http.Dependencies;

    /// <summary>
    /// IDependencyScope 负责管理Resolve出来的对象的维护周期 
    /// 如果Resolve出来的对象的生命周期是限定在一个请求的处理周期内（Request scope），
    /// 那么你需要把Resolve的过程放在这个类里实现。
    /// </summary>
    public class NinjectResolverScope : IDependencyScope
    {
        /// <summary>
        /// Protected so the derived container can assign its kernel after using the parameterless
        /// constructor.
        /// </summary>
        protected IResolutionRoot root;
        /// <summary>
        /// 构造函数
        /// </summary>
        public NinjectResolverScope()
        {

        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="root"></param>
        public NinjectResolverScope(IResolutionRoot root)
        {
            this.root = root;
        }

        /// <summary>
        /// GetService
        /// </summary>
        /// <param name="serviceType"></param>
        /// <returns></returns>
        public object GetService(Type serviceType)
        {
            try
            {
                // TryGet returns null for a type it cannot resolve, and any thrown exception also
                // becomes null.
                return root.TryGet(serviceType);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// GetServices
        /// </summary>
        /// <param name="serviceType"></param>
        /// <returns></returns>
        public IEnumerable<object> GetServices(Type serviceType)
        {
            try
            {
                return root.GetAll(serviceType);
            }
            catch (Exception)
            {
                // Any failure while resolving gives an empty list instead of an exception.
                return new List<object>();
            }
        }

        public void Dispose()
        {
            IDisposable disposable = root as IDisposable;
            if (disposable != null)
                disposable.Dispose();
            // Clearing root means a second Dispose finds nothing to dispose.
            root = null;
        }
    }
}
