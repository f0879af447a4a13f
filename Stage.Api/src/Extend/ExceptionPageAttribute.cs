namespace Stage.Api.Extend
{
    using System;
    using System.Web;
    using System.Web.Mvc;

    /// <summary>
    /// 自定义异常信息页面
    /// </summary>
    public class ExceptionPageAttribute : HandleErrorAttribute
    {
        public override void OnException(ExceptionContext filterContext)
        {
            // 500 is used when the exception is not an HttpException, so any other failure reaches
            // the error page with this code.
            int nHttpCode = 500;
            string msg = string.Empty;

            Exception ex = filterContext.Exception;
            if (ex != null)
            {
                msg = ex.Message;
                HttpException httpex = ex as HttpException;
                if (httpex != null)
                {
                    nHttpCode = httpex.GetHttpCode();
                }
            }
            // The message is URL-encoded so spaces, ampersands and non-ASCII text survive in the
            // query string. Passing true ends the response at once.
            filterContext.HttpContext.Response.Redirect(string.Format("/Error/Index?code={0}&msg={1}", nHttpCode, HttpUtility.UrlEncode(msg)), true);
        }

    }
}
