/*
 * Exercises the client SDK, referenced through the extern alias sdk, and its single sign-on
 * helpers. PostOnce serves one real HTTP exchange: the test's client call posts its JSON body, the
 * body is captured, and a fixed JSON answer goes back. The first test checks the hashed
 * credentials in that body and the decoded result. The other tests check the client's refusal
 * messages for missing inputs, the failed-GET status of both HttpClass helpers, and the SSO cycle
 * of issuing a token, reading it back through the query or cookie, and logging out.
 */
extern alias sdk;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json.Linq;
using sdk::WeldaRex.SDK;
using sdk::WeldaRex.SDK.Extend;
using Xunit;
using SdkModel = sdk::Stage.Model;

namespace Stage.Tests
{
    public class SdkClientTests : TestBase
    {
        /// <summary>
        /// Serves one POST on a free loopback port with the given answer; gives back the body posted.
        /// </summary>
        private static async Task<string> PostOnce(Func<string, Task> call, string answer)
        {
            // Port 0 lets the OS pick a free loopback port, and the listener is stopped at once.
            // HttpListener needs a fixed prefix, so it can then bind that same number.
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            int port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
                listener.Start();
                // GetContextAsync starts before call runs, so the listener is already waiting when
                // the client posts. The continuation reads the whole body, writes the answer as
                // JSON and closes the response, which lets the client's await finish.
                var served = listener.GetContextAsync().ContinueWith(t =>
                {
                    string body = new StreamReader(t.Result.Request.InputStream).ReadToEnd();
                    var bytes = System.Text.Encoding.UTF8.GetBytes(answer);
                    t.Result.Response.ContentType = "application/json";
                    t.Result.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    t.Result.Response.Close();
                    return body;
                });
                await call(string.Format("http://127.0.0.1:{0}/weldarex", port));
                // The body comes back only after both the client call and the serving continuation
                // are done.
                return await served;
            }
        }

        [Fact]
        public async Task RequestCarriesTheHashedPasswordAndToken()
        {
            SdkModel.MoWeatherResponse res = null;
            var posted = await PostOnce(async url =>
            {
                var client = new WeldaRexClient("demo", "secret", "key9", url);
                res = await client.GetWeather(new SdkModel.MoWeatherRequest { City = "北京" });
            }, "{\"Status\":1,\"City\":\"北京市\"}");

            var json = JObject.Parse(posted);
            // The token is the MD5 of the upper-cased user name, key and password hash, joined by
            // underscores. For demo, key9 and MD5(secret) that is MD5("DEMO_KEY9_" + the
            // upper-cased hash).
            string pwd = Md5Extend.GetMd5Hash("secret");
            Assert.Equal("demo", (string)json["UserName"]);
            Assert.Equal(pwd, (string)json["UserPwd"]);
            Assert.Equal(Md5Extend.GetMd5Hash("DEMO_KEY9_" + pwd.ToUpper()), (string)json["Token"]);
            Assert.Equal("北京", (string)json["City"]);
            // The answer's City differs from the request's, which shows the result was read from
            // the served JSON.
            Assert.Equal(1, res.Status);
            Assert.Equal("北京市", res.City);
        }

        [Fact]
        public async Task ValidateMessagesStopTheCall()
        {
            // Each client lacks one required input: an empty user name, a blank key, or a request
            // with no IP. Each result's Msg must carry the message for that input.
            var res = await new WeldaRexClient("", "secret", "key", "http://localhost:9/none").GetWenZiValidateCodeAsync();
            Assert.Equal("账号或密码不能为空", res.Msg);
            var res2 = await new WeldaRexClient("demo", "secret", " ", "http://localhost:9/none").GetTuPianValidateCodeAsync();
            Assert.Equal("秘钥不能为空", res2.Msg);
            var res3 = await new WeldaRexClient("demo", "secret", "key", "http://localhost:9/none").GetCityByIP(new SdkModel.MoPositionRequest());
            Assert.Equal("IP不能为空", res3.Msg);
        }

        [Fact]
        public void FailedGetIsNoSuccess()
        {
            // Nothing serves port 9 on loopback here. Both HttpClass versions, the SDK's and the
            // site's shared Current, must report the failed GET as InternalServerError rather than
            // throw.
            Assert.Equal(HttpStatusCode.InternalServerError, new PublicClass.HttpClass().HttpGetAsync("http://127.0.0.1:9/none", 5).StatusCode);
            Assert.Equal(HttpStatusCode.InternalServerError, Stage.Com.Extend.PublicClass.HttpClass.Current.HttpGetAsync("http://127.0.0.1:9/none", 5).StatusCode);
        }
    }

    public class SsoTests : TestBase
    {
        public class MoSsoUser
        {
            public int Id { get; set; }
            public string Name { get; set; }
        }

        private static HttpContext Context(string query, HttpCookie cookie = null)
        {
            var context = new HttpContext(new HttpRequest("", "http://localhost/app", query), new HttpResponse(new StringWriter()));
            if (cookie != null)
            {
                context.Request.Cookies.Add(cookie);
            }
            return context;
        }

        [Fact]
        public void ServerClientAndLoginOut()
        {
            var client = new WeldaRexClient();
            string token = null;
            var url = client.SsoMiddleWareServer(new MoSsoUser { Id = 5, Name = "五" }, "http://app.localhost/home?a=1&token=old", ref token);
            // The token is 32 lowercase hex digits. The old token parameter is dropped and the new
            // one is appended at the end.
            Assert.Matches("^[0-9a-f]{32}$", token);
            Assert.Equal("http://app.localhost/home?a=1&token=" + token, url);
            // Another token between two parameters goes; the rest of the address stays as it was.
            url = client.SsoMiddleWareServer(new MoSsoUser { Id = 5, Name = "五" }, "http://app.localhost/home?a=1&token=old&b=%26c", ref token);
            Assert.Equal("http://app.localhost/home?a=1&b=%26c&token=" + token, url);

            // The application comes back with the token and finds the user; the cookie keeps it.
            var context = Context("token=" + token);
            MoSsoUser user = null;
            string clientToken = null;
            // An empty result means no redirect; user and clientToken come back through ref.
            Assert.Equal("", client.SsoMiddleWareClient(context, "http://sso.localhost/login", "http://app.localhost/home", ref user, ref clientToken));
            Assert.Equal("五", user.Name);
            Assert.Equal(token, context.Response.Cookies["sid"].Value);

            // Logged out: the cookie expires and the token no longer finds the user.
            Assert.True(client.SsoMiddleWareLoginOut(Context("", new HttpCookie("sid", token))));
            Assert.Equal("http://sso.localhost/login?returnUrl=" + HttpUtility.UrlEncode("http://app.localhost/home"),
                client.SsoMiddleWareClient(Context("", new HttpCookie("sid", token)), "http://sso.localhost/login", "http://app.localhost/home", ref user, ref clientToken));
            Assert.Null(user);
            Assert.Equal("", clientToken);
        }

        [Fact]
        public void RelativeRedirectAndNoToken()
        {
            var client = new WeldaRexClient();
            string token = null;
            // A relative address comes back unchanged with no token. A null user gives an empty
            // address and an empty token.
            Assert.Equal("/home", client.SsoMiddleWareServer(new MoSsoUser(), "/home", ref token));
            Assert.Equal("", client.SsoMiddleWareServer<MoSsoUser>(null, "/home", ref token));
            Assert.Equal("", token);
            MoSsoUser user = null;
            // With no token in the query and no cookie, the client sends the browser to the login
            // address with a returnUrl.
            Assert.StartsWith("http://sso.localhost/login?returnUrl=", client.SsoMiddleWareClient(Context(""), "http://sso.localhost/login", "/home", ref user, ref token));
        }
    }
}
