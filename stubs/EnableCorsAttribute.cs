// Stand-in for EnableCorsAttribute of Microsoft.AspNet.WebApi.Cors, which is not served here: a
// Web API filter that adds the CORS response headers for the origins, headers and methods it is
// given, to the answers of requests that carry an Origin header.
using System.Linq;
using System.Web.Http.Filters;

namespace System.Web.Http.Cors
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false)]
    public class EnableCorsAttribute : ActionFilterAttribute
    {
        private readonly string origins;
        private readonly string headers;
        private readonly string methods;

        /// <param name="origins">"*" or a comma-separated list of origins</param>
        public EnableCorsAttribute(string origins, string headers, string methods)
        {
            this.origins = origins;
            this.headers = headers;
            this.methods = methods;
        }

        public override void OnActionExecuted(HttpActionExecutedContext context)
        {
            var response = context.Response;
            var origin = context.Request.Headers.Contains("Origin") ? context.Request.Headers.GetValues("Origin").First() : null;
            if (response == null || origin == null)
            {
                return;
            }
            if (origins != "*" && !origins.Split(',').Select(b => b.Trim()).Contains(origin))
            {
                return;
            }
            response.Headers.Add("Access-Control-Allow-Origin", origins == "*" ? "*" : origin);
            response.Headers.Add("Access-Control-Allow-Headers", headers);
            response.Headers.Add("Access-Control-Allow-Methods", methods);
        }
    }
}
