/*
 * Reads API credentials from an XML config file, and offers a per-type shared instance and a
 * blocking HTTP GET helper. PublicBaseClass<T> keeps one static instance per T, created lazily
 * through T's parameterless constructor. The two-argument constructor settles the path and parent
 * node, then Reader takes UserName, UserPwd, ApiUrl and ApiKey from the child node named after the
 * runtime type. HttpClass is such a T. MemcachedCache adds nothing to BaseCache.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Xml;
using Newtonsoft.Json;

namespace WeldaRex.SDK.Extend
{
    public class PublicClass
    {
        public class PublicBaseClass<T> where T : class, new()
        {
            #region 属性

            private string confContent;

            private XmlDocument document;
            /// <summary>
            /// The field is static in a generic class, so each T gets its own slot; it starts null
            /// because T is a class.
            /// </summary>
            private static T t = default(T);
            /// <summary>
            /// The default path is Conf/WeldaRex.xml under the application base directory; this
            /// initializer runs before either constructor body.
            /// </summary>
            public string ConfPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Conf", "WeldaRex.xml");
            public string ConfParentNodeName = "WeldaRex";

            private string userName;
            private string userPwd;
            private string apiUrl;
            private string apiKey;

            public string ConfContent
            {
                get => confContent;
                set => confContent = value;
            }

            public XmlDocument doc
            {
                get => document;
                set => document = value;
            }
            public string UserName
            {
                get => userName;
                set => userName = value;
            }

            public string UserPwd
            {
                get => userPwd;
                set => userPwd = value;
            }

            public string ApiUrl
            {
                get => apiUrl;
                set => apiUrl = value;
            }

            public string ApiKey
            {
                get => apiKey;
                set => apiKey = value;
            }
            #endregion

            /// <summary>
            /// This constructor reads no config. Current builds HttpClass through it, so those
            /// credentials stay null until Reader is called.
            /// </summary>
            public PublicBaseClass()
            {
            }

            /// <summary>
            /// Returns the argument if it is non-null, otherwise a new T; the parameter t hides the
            /// static field, so the shared instance is neither read nor stored.
            /// </summary>
            public static T GetInstance(T t)
            {
                if (t == null)
                {
                    t = new T();
                }

                return t;
            }

            public static T Current
            {
                get
                {
                    if (t == null)
                    {
                        t = new T();
                    }

                    return t;
                }
            }

            public PublicBaseClass(string ConfPath, string ConfParentNodeName)
            {
                // Null or blank arguments keep the field-initializer defaults.
                this.ConfPath = string.IsNullOrWhiteSpace(ConfPath) ? this.ConfPath : ConfPath;
                this.ConfParentNodeName = string.IsNullOrWhiteSpace(ConfParentNodeName) ? this.ConfParentNodeName : ConfParentNodeName;
                // The node is named after the runtime type, so HttpClass reads
                // "WeldaRex/HttpClass".
                var apiNodeName = this.GetType().Name;
                Reader(apiNodeName);
            }

            /// <summary>
            /// 读取xml配置文件
            /// </summary>
            /// <param name="apiNodeName"></param>
            public void Reader(string apiNodeName)
            {
                try
                {
                    if (string.IsNullOrWhiteSpace(ConfPath) || string.IsNullOrWhiteSpace(ConfParentNodeName))
                    {
                        throw new Exception("配置文件地址或者配置文件父节点名称不能为空");
                    }

                    // A missing file is not an error; the method returns and leaves the
                    // credentials unchanged.
                    if (!File.Exists(ConfPath))
                    {
                        return;
                    }
                    using (var file = new StreamReader(ConfPath))
                    {
                        // Blocks on the async read until the whole file is in ConfContent.
                        ConfContent = file.ReadToEndAsync().Result;
                    }

                    if (string.IsNullOrWhiteSpace(ConfContent))
                    {
                        return;
                    }

                    doc = new XmlDocument();
                    doc.LoadXml(ConfContent);

                    // For example, WeldaRex and HttpClass give WeldaRex/HttpClass, which is
                    // resolved from the document, so the root element must carry the parent name.
                    var nodePath = string.Format("{0}/{1}", ConfParentNodeName, apiNodeName);
                    var node = doc.SelectSingleNode(nodePath);
                    if (node == null)
                    {
                        throw new Exception("未能找到" + nodePath + "节点");
                    }

                    // All four child elements must exist; a missing one throws
                    // NullReferenceException, which the catch below rewraps.
                    UserName = node.SelectSingleNode("UserName").InnerText;
                    UserPwd = node.SelectSingleNode("UserPwd").InnerText;
                    ApiUrl = node.SelectSingleNode("ApiUrl").InnerText;
                    ApiKey = node.SelectSingleNode("ApiKey").InnerText;
                }
                catch (Exception ex)
                {
                    // Every failure, including the explicit throws above, becomes a plain
                    // Exception carrying the path and the inner message text only.
                    throw new Exception("加载配置文件" + ConfPath + "异常：" + ex.Message);
                }
            }
        }

        /// <summary>
        /// Http请求类
        /// </summary>
        public class HttpClass : PublicBaseClass<HttpClass>
        {
            /// <summary>
            /// get异步请求 
            /// </summary>
            /// <param name="requestUri">请求地址 </param>
            /// <param name="timeOut">超时时间秒 </param>
            /// <returns>响应结果 </returns>
            public HttpResponseMessage HttpGetAsync(string requestUri, int timeOut = 30)
            {
                // Created up front so the catch block has a message to fill in.
                var httpResponseMessage = new HttpResponseMessage();
                try
                {
                    using (var httpClient = new HttpClient())
                    {
                        // A malformed or relative URI throws here and takes the error path.
                        var uri = new Uri(requestUri);
                        httpClient.BaseAddress = uri;
                        httpClient.Timeout = TimeSpan.FromSeconds(timeOut);
                        // Blocks until the continuation copies the response into the local
                        // variable. A timeout or network failure makes Wait throw an
                        // AggregateException, so the error content is that wrapper's message.
                        httpClient.GetAsync(requestUri, HttpCompletionOption.ResponseContentRead).ContinueWith(resultMessage =>
                        {
                            httpResponseMessage = resultMessage.Result;
                            return httpResponseMessage;
                        }).Wait();
                    }
                }
                catch (Exception ex)
                {
                    // On failure the caller gets the freshly created message marked as a server
                    // error, and its content is the exception text.
                    httpResponseMessage.StatusCode = HttpStatusCode.InternalServerError;
                    httpResponseMessage.Content = new StringContent(ex.Message);
                }

                return httpResponseMessage;
            }

            public void HttpPost()
            {

            }
        }

    }

    /// <summary>
    /// Adds no members; CacheRepository.Current can create it by reflection when a CacheType value
    /// has this name.
    /// </summary>
    public class MemcachedCache : BaseCache
    {
    }

}
