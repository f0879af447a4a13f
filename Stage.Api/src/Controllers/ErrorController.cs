/*
 * Builds the error view model: the status code, a default or caller-given message, and a return
 * link taken from redirectUrl only when it resolves to http or https on the current host and port,
 * otherwise the referrer or "/".
 */
using System;
using System.Web;
using System.Web.Mvc;
using static Stage.Com.Extend.StageModel;

namespace Stage.Api.Controllers
{
    /// <summary>
    /// site error
    /// </summary>
    public class ErrorController : Controller
    {
        // GET: /Error/

        public ActionResult Index(string msg, string redirectUrl = null, int code = 404)
        {
            MoError error = new MoError()
            {
                Code = code,
                Des = "找不到路了，逛了圈火星，还不快回家。"
            };

            // A blank or whitespace-only msg keeps the default text.
            if (!string.IsNullOrWhiteSpace(msg))
            {
                error.Des = msg;
            }

            //添加跳转链接
            error.ReturnUrl = ResolveLinkUrl(redirectUrl) ?? (Request.UrlReferrer == null ? "/" : Request.UrlReferrer.AbsoluteUri);

            return View(error);
        }

        private string ResolveLinkUrl(string url)
        {
            if (url == null)
            {
                return null;
            }

            Uri resolved;
            // A relative url resolves against the current request URL; a failure returns null so
            // Index falls back to the referrer.
            if (!Uri.TryCreate(Request.Url, url, out resolved))
            {
                return null;
            }

            if ((resolved.Scheme != Uri.UriSchemeHttp && resolved.Scheme != Uri.UriSchemeHttps) || resolved.Authority != Request.Url.Authority)
            {
                return null;
            }

            return resolved.AbsoluteUri;
        }

    }
}
