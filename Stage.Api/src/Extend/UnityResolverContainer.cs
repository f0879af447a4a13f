/*
 * Web API dependency resolver backed by a Unity container. Each scope is a child container wrapped
 * in another instance of this class, so disposing the scope disposes only the child. Resolution
 * failures become null or an empty list instead of exceptions.
 */
namespace Stage.Api.Extend
{
    using System;
    using System.Collections.Generic;
    using System.Web;
    using System.Web.Http.Dependencies;
    using Unity;

    /// <summary>
    /// Unity
    /// </summary>
    public class UnityResolverContainer : IDependencyResolver
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="container"></param>
        public UnityResolverContainer(IUnityContainer container)
        {
            _container = container;
        }

        /// <summary>
        /// BeginScope
        /// </summary>
        /// <returns></returns>
        public IDependencyScope BeginScope()
        {
            // The child container sees the parent's registrations, and disposing it leaves the
            // parent in place.
            IUnityContainer container = _container.CreateChildContainer();
            return new UnityResolverContainer(container);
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
                return _container.Resolve(serviceType);
            }
            catch
            {
                // Any resolution failure, such as an unregistered interface, returns null.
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
                return _container.ResolveAll(serviceType);
            }
            catch
            {
                // A failed ResolveAll gives an empty list, never null.
                return new List<object>();
            }
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            // The null check makes a second Dispose do nothing.
            if (_container != null)
            {
                _container.Dispose();
                _container = null;
            }
        }
        /// <summary>
        /// Set only by the constructor and cleared by Dispose.
        /// </summary>
        private IUnityContainer _container;
    }
}
