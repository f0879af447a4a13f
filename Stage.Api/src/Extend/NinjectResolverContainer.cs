using System.Web;

namespace Stage.Api.Extend
{
    using System.Web.Http.Dependencies;
    using Ninject;
    using Stage.Api.Controllers;

    /// <summary>
    /// 创建一个初始类
    /// </summary>
    public class NinjectResolverContainer : NinjectResolverScope, IDependencyResolver
    {
        private IKernel kernel;

        /// <summary>
        /// 获取当前实例
        /// </summary>
        public static NinjectResolverContainer Current
        {
            get
            {
                // Each read builds a new kernel with fresh bindings, so callers should read
                // Current once and keep the result.
                NinjectResolverContainer n = new NinjectResolverContainer();
                n.Initing();
                n.Binding();
                return n;
            }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void Initing()
        {
            // The kernel is also the root of the base scope, so the container's own GetService and
            // GetServices resolve from it.
            kernel = new StandardKernel();
            root = kernel;
        }

        /// <summary>
        /// 绑定依赖
        /// 类之间的关系尽量写在当前类中，别分散。这样网站组件结构一看就清楚啦～
        /// </summary>
        private void Binding()
        {
            this.kernel.Bind<IBlogsReposity>().To<BoKeYuan>();
        }

        public IDependencyScope BeginScope()
        {
            // Each request scope is an activation block on the shared kernel, released when that
            // scope is disposed.
            return new NinjectResolverScope(kernel.BeginBlock());
        }
    }
}
