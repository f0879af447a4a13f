/*
 * Wraps a remote HTTP API and a token-based single sign-on flow behind one client object that
 * holds the account name, password, token key and base address. Each API method first runs
 * Validate, which reports problems through the response's Msg instead of throwing. It then stamps
 * credentials onto the request with GetBaseRequest, posts it as JSON to ApiUrl plus an action path
 * and deserializes the reply; exceptions raised along the way also end up in Msg. The SSO server
 * method stores a user under a new token and appends that token to a redirect address, the client
 * method resolves a token from the request or a cookie back to the user and refreshes cookie and
 * cache, and the logout method expires the cookie and removes the stored session.
 */
using Newtonsoft.Json;
using WeldaRex.SDK.Extend;
using Stage.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;

namespace WeldaRex.SDK
{
    /// <summary>
    /// ApiClient
    /// </summary>
    public class WeldaRexClient
    {
        /// <summary>
        /// 接口地址
        /// </summary>
        private string apiUrl;
        /// <summary>
        /// 账户名
        /// </summary>
        private string userName;
        /// <summary>
        /// 账户秘钥
        /// </summary>
        private string userPwd;
        /// <summary>
        /// 接口秘钥
        /// </summary>
        private string tokenKey;

        /// <summary>
        /// 接口地址
        /// </summary>
        public string ApiUrl { get => apiUrl; set => apiUrl = value; }
        /// <summary>
        /// 账户名
        /// </summary>
        public string UserName { get => userName; set => userName = value; }
        /// <summary>
        /// 账户秘钥
        /// </summary>
        public string UserPwd { get => userPwd; set => userPwd = value; }
        /// <summary>
        /// 接口秘钥
        /// </summary>
        public string TokenKey { get => tokenKey; set => tokenKey = value; }

        /// <summary>
        /// Leaves all four settings null, so every API call returns the Validate message until they
        /// are set through the properties; a call written as new WeldaRexClient() binds here rather
        /// than to the overload whose parameters all have defaults.
        /// </summary>
        public WeldaRexClient()
        {
            
        }
        /// <summary>
        /// ApiUrl is used as a prefix to which each API method appends its own action path such as
        /// /GetWeather, so a trailing slash here would give a doubled slash in every request path.
        /// </summary>
        public WeldaRexClient(string userName = "demo_user", string userPwd = "your_password", string tokenKey = "your_token_key", string apiUrl = "http://api.example:1001/api")
        {
            UserName = userName;
            UserPwd = userPwd;
            TokenKey = tokenKey;
            ApiUrl = apiUrl;
        }
        /// <summary>
        /// Fills the credential fields shared by every request: a new T when none is passed,
        /// otherwise the caller's own object is modified and returned. It dereferences UserName,
        /// UserPwd and TokenKey, so it relies on Validate having rejected blank values first.
        /// </summary>
        private T GetBaseRequest<T>(T t = null) where T : MoZalteToBaseRequest,new()
        {
            if(t == null)
            {
                t = new T();
            }
            t.UserName = UserName;
            // The password is sent only as its hash, and that hashed value is reused on the next
            // line.
            t.UserPwd = UserPwd.GetMd5Hash();
            // The token ties all three credentials together: for user demo_user and key k it
            // hashes "DEMO_USER_K_" followed by the upper-cased password hash, so the receiving
            // side can recompute it from the same values.
            t.Token = string.Format("{0}_{1}_{2}", UserName.ToUpper(), TokenKey.ToUpper(), t.UserPwd.ToUpper()).GetMd5Hash();
            return t;
        }
        /// <summary>
        /// Reports problems through t.Msg rather than by throwing; callers treat any non-blank Msg
        /// as failure and return before building a request. The checks run in order, so missing
        /// account data is reported even when the key is also missing.
        /// </summary>
        public void Validate<T>(T t) where T : MoZalteToBaseResponse
        {
            if (string.IsNullOrWhiteSpace(UserName) || string.IsNullOrWhiteSpace(UserPwd))
            {
                t.Msg = "账号或密码不能为空";
            }
            else if (string.IsNullOrWhiteSpace(TokenKey))
            {
                t.Msg = "秘钥不能为空";
            }
        }
        /// <summary>
        /// 生成文字验证（包括数学公式）
        /// 返回的有验证码相关的图片的地址以及解析后的结果
        /// </summary>
        /// <returns></returns>
        public async Task<MoValidateCodeResponse> GetWenZiValidateCodeAsync()
        {
            // Starts with an empty response so that every exit, including the catch, has an object
            // to return.
            var r = new MoValidateCodeResponse();
            try
            {
                Validate(r);
                if (!string.IsNullOrWhiteSpace(r.Msg))
                {
                    return r;
                }
                // This action takes no caller input, so a fresh request carrying only credentials
                // is built.
                var requestModel = GetBaseRequest<MoValidateCodeRequest>();
                var content = JsonConvert.SerializeObject(requestModel);
                var responseString = string.Empty;
                using (var httpClient = new HttpClient())
                {
                    // A request running longer than 60 seconds throws, and the catch turns that
                    // into Msg.
                    httpClient.Timeout = TimeSpan.FromSeconds(60);
                    using (var httpContent = new StringContent(content, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded"))
                    {
                        // The content is created with a form media type, but its Content-Type
                        // header is replaced here, so the body goes out labelled as JSON, matching
                        // the serialized request.
                        httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                        var responseMessage = await httpClient.PostAsync(ApiUrl + "/WenZiValidateCode", httpContent);
                        // Any non-success status throws here and is reported through Msg by the
                        // catch instead of being parsed.
                        responseMessage.EnsureSuccessStatusCode();
                        using (Stream stream = await responseMessage.Content.ReadAsStreamAsync())
                        using (StreamReader sr = new StreamReader(stream))
                        {
                            responseString = await sr.ReadToEndAsync();
                        }
                    }
                }
                // An empty body returns the initial response untouched, with Msg still blank.
                if (string.IsNullOrWhiteSpace(responseString))
                {
                    return r;
                }
                // If the JSON reads as null, the initial object is kept; otherwise the server's
                // object, including any Msg it sets, replaces it.
                r = JsonConvert.DeserializeObject<MoValidateCodeResponse>(responseString) ?? r;
            }
            catch (Exception ex)
            {
                // Covers validation, network, status and JSON errors alike; only the message text
                // is kept.
                r.Msg = ex.Message;
            }
            return r;
        }
        /// <summary>
        /// 生成图片验证码
        /// 返回的有验证码相关的图片的地址
        /// </summary>
        /// <returns></returns>
        public async Task<MoValidateCodeResponse> GetTuPianValidateCodeAsync()
        {
            // Same request building and error handling as GetWenZiValidateCodeAsync; only the
            // action path differs.
            var r = new MoValidateCodeResponse();
            try
            {
                Validate(r);
                if (!string.IsNullOrWhiteSpace(r.Msg))
                {
                    return r;
                }
                var requestModel = GetBaseRequest<MoValidateCodeRequest>();
                var content = JsonConvert.SerializeObject(requestModel);
                var responseString = string.Empty;
                using (var httpClient = new HttpClient())
                {
                    httpClient.Timeout = TimeSpan.FromSeconds(60);
                    using (var httpContent = new StringContent(content, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded"))
                    {
                        httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                        var responseMessage = await httpClient.PostAsync(ApiUrl + "/TuPianValidateCode", httpContent);
                        responseMessage.EnsureSuccessStatusCode();
                        using (Stream stream = await responseMessage.Content.ReadAsStreamAsync())
                        using (StreamReader sr = new StreamReader(stream))
                        {
                            responseString = await sr.ReadToEndAsync();
                        }
                    }
                }
                if (string.IsNullOrWhiteSpace(responseString))
                {
                    return r;
                }
                r = JsonConvert.DeserializeObject<MoValidateCodeResponse>(responseString) ?? r;
            }
            catch (Exception ex)
            {
                r.Msg = ex.Message;
            }
            return r;
        }
        /// <summary>
        /// 获取指定城市或IP地址的天气预报
        /// </summary>
        /// <returns></returns>
        public async Task<MoWeatherResponse> GetWeather(MoWeatherRequest request)
        {
            var r = new MoWeatherResponse();
            try
            {
                Validate(r);
                if (!string.IsNullOrWhiteSpace(r.Msg))
                {
                    return r;
                }
                // A null request also ends here in effect: reading City throws, and the catch puts
                // the exception message into Msg.
                if(string.IsNullOrWhiteSpace(request.City))
                {
                    r.Msg = "城市信息不能为空";
                    return r;
                }
                // Credentials are written onto the caller's request object itself, so after the
                // call it carries the hashed password and token.
                request = GetBaseRequest<MoWeatherRequest>(request);
                var content = JsonConvert.SerializeObject(request);
                var responseString = string.Empty;
                using (var httpClient = new HttpClient())
                {
                    httpClient.Timeout = TimeSpan.FromSeconds(60);
                    using (var httpContent = new StringContent(content, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded"))
                    {
                        httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                        var responseMessage = await httpClient.PostAsync(ApiUrl + "/GetWeather", httpContent);
                        responseMessage.EnsureSuccessStatusCode();
                        using (Stream stream = await responseMessage.Content.ReadAsStreamAsync())
                        using (StreamReader sr = new StreamReader(stream))
                        {
                            responseString = await sr.ReadToEndAsync();
                        }
                    }
                }
                if (string.IsNullOrWhiteSpace(responseString))
                {
                    return r;
                }
                r = JsonConvert.DeserializeObject<MoWeatherResponse>(responseString) ?? r;
            }
            catch (Exception ex)
            {
                r.Msg = ex.Message;
            }
            return r;
        }
        /// <summary>
        /// 根据IP地址返回其位置
        /// </summary>
        /// <returns></returns>
        public async Task<MoPositionResponse> GetCityByIP(MoPositionRequest request)
        {
            var r = new MoPositionResponse();
            try
            {
                Validate(r);
                if (!string.IsNullOrWhiteSpace(r.Msg))
                {
                    return r;
                }
                // The IP is required before any network call; a missing value is reported through
                // Msg without contacting the server.
                if (string.IsNullOrWhiteSpace(request.Ip))
                {
                    r.Msg = "IP不能为空";
                    return r;
                }
                request = GetBaseRequest<MoPositionRequest>(request);
                var content = JsonConvert.SerializeObject(request);
                var responseString = string.Empty;
                using (var httpClient = new HttpClient())
                {
                    httpClient.Timeout = TimeSpan.FromSeconds(60);
                    using (var httpContent = new StringContent(content, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded"))
                    {
                        httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                        var responseMessage = await httpClient.PostAsync(ApiUrl + "/GetCityByIP", httpContent);
                        responseMessage.EnsureSuccessStatusCode();
                        using (Stream stream = await responseMessage.Content.ReadAsStreamAsync())
                        using (StreamReader sr = new StreamReader(stream))
                        {
                            responseString = await sr.ReadToEndAsync();
                        }
                    }
                }
                if (string.IsNullOrWhiteSpace(responseString))
                {
                    return r;
                }
                r = JsonConvert.DeserializeObject<MoPositionResponse>(responseString) ?? r;
            }
            catch (Exception ex)
            {
                r.Msg = ex.Message;
            }
            return r;
        }
        /// <summary>
        /// 生成二维码
        /// </summary>
        /// <returns></returns>
        public async Task<Mo2WeiMaResponse> Create2WeiMa(Mo2WeiMaRequest request)
        {
            var r = new Mo2WeiMaResponse();
            try
            {
                Validate(r);
                if (!string.IsNullOrWhiteSpace(r.Msg))
                {
                    return r;
                }
                // Content is the only field checked; any other fields of the request are sent as
                // given.
                if (string.IsNullOrWhiteSpace(request.Content))
                {
                    r.Msg = "Content不能为空";
                    return r;
                }
                request = GetBaseRequest<Mo2WeiMaRequest>(request);
                var content = JsonConvert.SerializeObject(request);
                var responseString = string.Empty;
                using (var httpClient = new HttpClient())
                {
                    httpClient.Timeout = TimeSpan.FromSeconds(60);
                    using (var httpContent = new StringContent(content, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded"))
                    {
                        httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                        var responseMessage = await httpClient.PostAsync(ApiUrl + "/Create2WeiMa", httpContent);
                        responseMessage.EnsureSuccessStatusCode();
                        using (Stream stream = await responseMessage.Content.ReadAsStreamAsync())
                        using (StreamReader sr = new StreamReader(stream))
                        {
                            responseString = await sr.ReadToEndAsync();
                        }
                    }
                }
                if (string.IsNullOrWhiteSpace(responseString))
                {
                    return r;
                }
                r = JsonConvert.DeserializeObject<Mo2WeiMaResponse>(responseString) ?? r;
            }
            catch (Exception ex)
            {
                r.Msg = ex.Message;
            }
            return r;
        }
        /// <summary>
        /// 单点登录服务端(如果让第三方接入，那么必须在redis这里处理用户信息才可用，如果让C#接入这个单点登录的话，可以用缓存自定义一个委托来接管session存储)
        /// </summary>
        /// <param name="userBaseInfo">用户信息</param>
        /// <param name="redirectUrl">重定向url</param>
        /// <returns></returns>
        public string SsoMiddleWareServer<TUserBaseInfo>(TUserBaseInfo userBaseInfo, string redirectUrl, ref string token,string tokenKey = "666666", Func<TUserBaseInfo, bool> sessionStoreFun = null, int timeOut = 60) where TUserBaseInfo : class, new()
        {
            // An empty result means failure, and the finally block clears token whenever result is
            // still empty.
            string result = string.Empty;
            try
            {
                // Returns before a token is generated, so token is then cleared by the finally
                // block.
                if (string.IsNullOrWhiteSpace(redirectUrl) || userBaseInfo == null)
                {
                    return result;
                }
                // A new token derived from tokenKey; it becomes both the key under which the user
                // is stored and the value appended to the redirect.
                token = Md5Extend.GetSidMd5Hash(tokenKey, "1");
                // Since userBaseInfo is already known to be non-null, this reduces to whether a
                // delegate was given: without one the user goes into the cache returned for
                // CacheType.RedisCache for timeOut, with one the delegate stores it, and a false
                // result from either aborts the login.
                if (sessionStoreFun == null && userBaseInfo != null)
                {
                    if (!CacheRepository.Current(CacheType.RedisCache).SetCache<TUserBaseInfo>(token, userBaseInfo, timeOut, true))
                    {
                        return result;
                    }
                }
                else
                {
                    if (!sessionStoreFun(userBaseInfo))
                    {
                        return result;
                    }
                }
                // A redirect that is not a well-formed absolute URI is returned unchanged, without
                // the token appended, yet token still holds the new value because result is not
                // empty.
                if (!Uri.IsWellFormedUriString(redirectUrl, UriKind.Absolute))
                {
                    result = redirectUrl;
                    return result;
                }
                // Trailing ampersands are removed first so the separator logic below does not
                // produce doubled ones.
                redirectUrl= redirectUrl.TrimEnd('&');
                // Drops an existing token parameter so the result carries only the new one; for an
                // address ending p?x=1&token=abc&y=2, the first alternative removes &token=abc,
                // leaving p?x=1&y=2.
                redirectUrl = Regex.Replace(redirectUrl, @"&token=[^&]+|token=[^&]+&?", "");
                Uri uri = new Uri(redirectUrl);
                string query = uri.Query;
                // Continuing the example, the query ?x=1&y=2 already has a question mark and is
                // non-empty, so only & is added and the result ends p?x=1&y=2&token= followed by
                // the new token; an address with no query gets ? instead.
                redirectUrl += query.Contains('?') ? "" : "?";
                redirectUrl += string.IsNullOrWhiteSpace(query.TrimStart('?')) ? "" : "&";
                result = string.Format("{0}token={1}", redirectUrl, token);
            }
            catch (Exception ex)
            {
                // A failure surfaces as a plain Exception carrying only the original message; the
                // finally block still runs and clears token.
                throw new Exception(ex.Message);
            }
            finally
            {
                if (string.IsNullOrWhiteSpace(result))
                {
                    token = string.Empty;
                }
            }
            return result;
        }

        /// <summary>
        /// 单点登录中间件客户端(如果让第三方接入，那么必须在redis这里处理用户信息才可用，如果让C#接入这个单点登录的话，可以用缓存自定义一个委托来接管session存储)
        /// </summary>
        /// <param name="ssoLoginUrl">单点登录地址</param>
        /// <param name="redirectUrl">重定向url</param>
        /// <param name="httpContext">http上下文</param>
        /// <returns></returns>
        public string SsoMiddleWareClient<TUserBaseInfo>(HttpContext httpContext,string ssoLoginUrl, string redirectUrl, ref TUserBaseInfo userBaseInfo, ref string token, Func<string, int, TUserBaseInfo> getAndsetSessionFun = null, string sidName = "sid",int timeOut = 60) where TUserBaseInfo : class, new()
        {
            // A non-empty return is the address to send the browser to for login; an empty return
            // means the user was resolved and is signed in.
            string result = string.Empty;
            try
            {
                // Both out values are reset first, so an early return never hands back values
                // passed in by the caller.
                userBaseInfo = null;
                token = string.Empty;
                if (string.IsNullOrWhiteSpace(ssoLoginUrl) || string.IsNullOrWhiteSpace(redirectUrl) || string.IsNullOrWhiteSpace(sidName))
                {
                    return result;
                }
                // The default result is the login address with redirectUrl URL-encoded as
                // returnUrl, so every early return below sends the user to log in and come back.
                result = string.Format("{0}?returnUrl={1}",ssoLoginUrl, HttpUtility.UrlEncode(redirectUrl));
                var cookie = httpContext.Request.Cookies.Get(sidName);
                //7.a1token判定，如果a1没有token则跳转到登录页面，并带上当时的returnUrl参数
                token = httpContext.Request.Params["token"];
                // A token in the request parameters takes precedence over the cookie; the cookie
                // named sidName is the fallback on later requests.
                token = string.IsNullOrWhiteSpace(token) ? (cookie == null ? "" : cookie.Value) : token;
                if (string.IsNullOrWhiteSpace(token))
                {
                    return result;
                }
                else
                {
                    if (getAndsetSessionFun != null)
                    {
                        // With a delegate, the delegate both looks up the user and handles any
                        // lifetime extension; the cache is not touched on this path.
                        userBaseInfo = getAndsetSessionFun(token, timeOut);
                    }
                    else
                    {
                        userBaseInfo = CacheRepository.Current(CacheType.RedisCache).GetCache<TUserBaseInfo>(token, true);
                    }
                    //如果token已经过期则跳转到登录页面，并带上当时的returnUrl参数
                    if (userBaseInfo == null)
                    {
                        // An unknown or expired token also expires the browser's cookie by dating
                        // it a day back, so the stale value is not sent again.
                        if (cookie != null)
                        {
                            cookie.Expires = DateTime.Now.AddDays(-1);
                            httpContext.Response.SetCookie(cookie);
                        }
                        return result;
                    }
                    else
                    {
                        // On success the cookie is created or overwritten with the current token,
                        // and its expiry is pushed timeOut minutes ahead on every call, giving a
                        // sliding session.
                        if (cookie == null)
                        {
                            cookie = new HttpCookie(sidName, token);
                            cookie.Expires = DateTime.Now.AddMinutes(timeOut);
                            httpContext.Response.AppendCookie(cookie);
                        }
                        else
                        {
                            cookie.Value = token;
                            cookie.Expires = DateTime.Now.AddMinutes(timeOut);
                            httpContext.Response.SetCookie(cookie);
                        }
                        if (getAndsetSessionFun == null)
                        {
                            // Only the cache path extends the stored entry's lifetime to match the
                            // refreshed cookie.
                            CacheRepository.Current(CacheType.RedisCache).AddExpire(token, timeOut);
                        }
                        // Clearing result signals success and keeps the finally block from
                        // clearing token.
                        result = string.Empty;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                // Token is returned only together with success; any redirect result leaves it
                // empty.
                if (!string.IsNullOrWhiteSpace(result))
                {
                    token = string.Empty;
                }
            }
            return result;
        }

        /// <summary>
        /// 登出
        /// </summary>
        /// <param name="httpContext">http上下文</param>
        /// <param name="removeSession">移除session委托</param>
        /// <param name="sidName">cookie名称</param>
        /// <returns></returns>
        public bool SsoMiddleWareLoginOut(HttpContext httpContext, Func<string, bool> removeSession = null, string sidName = "sid")
        {
            // With no cookie there is no session to end, and that counts as success.
            bool result = true;
            try
            {
                // A blank name falls back to the default cookie name used by the other SSO
                // methods.
                if (string.IsNullOrWhiteSpace(sidName))
                {
                    sidName = "sid";
                }
                var cookie = httpContext.Request.Cookies.Get(sidName);
                if (cookie == null)
                {
                    return result;
                }
                var token = cookie.Value;
                // The cookie is expired in the browser before the session is removed, so it is
                // dropped even if the removal then reports false.
                cookie.Expires = DateTime.Now.AddDays(-1);
                httpContext.Response.SetCookie(cookie);
                if (removeSession != null)
                {
                    // The result reflects only whether the session store removed the token.
                    result = removeSession(token);
                }
                else
                {
                    result = CacheRepository.Current(CacheType.RedisCache).Remove(token);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            return result;
        }
    }
}
