/*
 * Cookie-based login helpers in which the cookie named by CookieName holds a key into the Redis
 * cache, where the logged-in user object is stored. BaseSession only reads that object.
 * BaseCheckLogin reads it and slides both the cookie and the cache entry forward. BaseLoginOut
 * expires the cookie and removes the cache entry.
 */
using Stage.Com.Extend;
namespace Stage.Api.Extend
{
    using System;
    using System.Web;
    using System.Web.Mvc;
    using static Stage.Com.Extend.StageModel;
    using Stage.Com.Extend;
    public class UserLoginExtend
    {
        /// <summary>
        /// 在缓存中存放在hash表中的key
        /// </summary>
        public static string HashSessionKey = "Hash_SessionIds";
        /// <summary>
        /// Cookie名称定义
        /// </summary>
        public static string CookieName = "Sid";
        /// <summary>
        /// Returns null when the request has no cookie; otherwise it returns the cached object for
        /// the cookie value, with no expiry change.
        /// </summary>
        public static T BaseSession<T>(HttpContextBase context) where T : class,new()
        {
            HttpCookie c = context.Request.Cookies.Get(CookieName);
            if (c == null)
            {
                return null;
            }
            return CacheRepository.Current(CacheType.RedisCache).GetCache<T>(c.Value, false);
        }

        /// <summary>
        /// 检测登录的方法信息
        /// </summary>
        /// <typeparam name="T">登录信息中的用户类型</typeparam>
        /// <param name="context">Context对象</param>
        /// <param name="t">获取登录对象</param>
        /// <param name="loginUrl">登录路径</param>
        /// <returns>未登录返回跳转登录的对象结果</returns>
        public static RedirectResult BaseCheckLogin<T>(HttpContextBase context, out T t, int nAddCookieExpires = 30, string loginUrl = "/User/Login") 
            where T : class, new()
        {

            string path = context.Request.Path;
            // Built first so every failure path returns the same redirect; a current path of
            // /Order/List gives /User/Login?returnUrl=/Order/List.
            RedirectResult rr = new RedirectResult(string.Format("{0}?returnUrl={1}", loginUrl, path));
            t = null;
            try
            {
                HttpCookie c = context.Request.Cookies.Get(CookieName);
                if (c == null)
                {
                    return rr;
                }
                t = CacheRepository.Current(CacheType.RedisCache).GetCache<T>(c.Value, true);
                // A cookie whose cache entry is gone is rewritten with an expiry of yesterday so
                // the browser drops it.
                if (t == null)
                {
                    //修改Cookies信息
                    c.Expires = DateTime.Now.AddDays(-1);
                    context.Response.SetCookie(c);
                    return rr;

                }
                // On success the cookie is set to expire nAddCookieExpires minutes from now, 30 by
                // default, and the same number is passed to AddExpire for the cache entry.
                c.Expires = DateTime.Now.AddMinutes(nAddCookieExpires);
                context.Response.SetCookie(c);
                CacheRepository.Current(CacheType.RedisCache).AddExpire(c.Value, nAddCookieExpires);
            }
            catch (Exception)
            {
                // Any exception yields the login redirect, and t may already hold the user at that
                // point, so callers should go by the returned result, where null means logged in.
                return rr;
            }
            return null;
        }

        /// <summary>
        /// 用户退出的处理方法
        /// </summary>
        /// <param name="context">HttpContextBase</param>
        /// <param name="redirectUrl">退出后的跳转地址</param>
        /// <returns>退出后的跳转地址</returns>
        public static RedirectResult BaseLoginOut(HttpContextBase context, string redirectUrl = "/")
        {
            // A null or empty redirectUrl falls back to the site root.
            RedirectResult rr = new RedirectResult(string.IsNullOrEmpty(redirectUrl) ? "/" : redirectUrl);
            try
            {
                HttpCookie c = context.Request.Cookies.Get(CookieName);
                if (c == null)
                {
                    return rr;
                }
                string sessionId = c.Value;
                //修改Cookies信息
                c.Expires = DateTime.Now.AddDays(-1);
                context.Response.SetCookie(c);
                //删除缓存
                CacheRepository.Current(CacheType.RedisCache).Remove(sessionId);
            }
            catch (Exception ex)
            {
                // Failures are rethrown as a new Exception that carries only the original message.
                throw new Exception(ex.Message);
            }
            return rr;
        }
    }
}
