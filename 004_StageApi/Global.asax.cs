using System.Web;
using System.Web.Http;
using System.Web.Mvc;
using System.Web.Routing;
using Stage.Api.Controllers;
using Stage.Api.Extend;
using Unity;

namespace Stage.Api
{
    /// <summary>
    /// 网站启动: routes, Web API and its dependency resolver, the global error filter.
    /// </summary>
    public class MvcApplication : HttpApplication
    {
        protected void Application_Start()
        {
            GlobalConfiguration.Configure(Register);

            GlobalFilters.Filters.Add(new ExceptionPageAttribute());

            RouteTable.Routes.IgnoreRoute("{resource}.axd/{*pathInfo}");
            RouteTable.Routes.MapRoute(
                name: "Default",
                url: "{controller}/{action}/{id}",
                defaults: new { controller = "Home", action = "Index", id = UrlParameter.Optional });
        }

        /// <summary>
        /// Web API: attribute routes (weldarex/...), api/{controller}/{id}, and Unity building the controllers.
        /// </summary>
        public static void Register(HttpConfiguration config)
        {
            config.MapHttpAttributeRoutes();
            config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{id}",
                defaults: new { id = RouteParameter.Optional });

            var container = new UnityContainer();
            container.RegisterType<IBlogsReposity, BoKeYuan>();
            config.DependencyResolver = new UnityResolverContainer(container);
        }
    }
}
