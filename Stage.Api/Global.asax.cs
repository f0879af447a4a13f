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
            GlobalFilters.Filters.Add(new MonoViewFilter());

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

        /// <summary>
        /// What Mono on Linux needs for the views to be found:
        /// - the views' folders and files are named as the controllers and actions are, and the file
        ///   system tells case, so a request for /home/index looks for Views/Home/Index;
        /// - the rest of an async action runs without HttpContext.Current, and the view engine then
        ///   finds no view (mono/mono issue 15287), so the result runs with the request's context.
        /// </summary>
        private class MonoViewFilter : IActionFilter, IResultFilter
        {
            public void OnActionExecuting(ActionExecutingContext filterContext)
            {
                filterContext.RouteData.Values["controller"] = filterContext.ActionDescriptor.ControllerDescriptor.ControllerName;
                filterContext.RouteData.Values["action"] = filterContext.ActionDescriptor.ActionName;
            }

            public void OnActionExecuted(ActionExecutedContext filterContext)
            {
            }

            public void OnResultExecuting(ResultExecutingContext filterContext)
            {
                if (HttpContext.Current == null)
                {
                    HttpContext.Current = filterContext.HttpContext.ApplicationInstance.Context;
                    filterContext.HttpContext.Items[this] = true;
                }
            }

            public void OnResultExecuted(ResultExecutedContext filterContext)
            {
                if (filterContext.HttpContext.Items.Contains(this))
                {
                    HttpContext.Current = null;
                }
            }
        }
    }
}
