/*
 * Provides a generic configuration base and an HTTP helper built on it. ConfClass<T> reads an XML
 * file when it is constructed and fills UserName, UserPwd, ApiUrl and ApiKey from the node at the
 * parent node name followed by the runtime class name, so each subclass gets its own section. Its
 * static Current lazily creates and keeps one T per closed generic type, and the queue classes
 * obtain their shared instances through it. HttpClass adds a blocking GET that reports failures as
 * a server-error response instead of throwing.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Xml;
using System.IO;

namespace Stage.Com.Extend
{
    /// <summary>
    /// 公用类
    /// </summary>
    public class PublicClass
    {
        /// <summary>
        /// 配置类
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public class ConfClass<T> where T : class,new()
        {
            #region 构造函数
            /// <summary>
            /// 配置类
            /// </summary>
            public ConfClass()
            {
                // GetType() gives the runtime subclass, so a new QRedisMQ looks up a node named
                // QRedisMQ rather than the generic base's name.
                string className = this.GetType().Name;
                // Field initializers have already run at this point, so Reader sees the default
                // ConfPath and parent node name.
                Reader(className);
            }
            #endregion

            #region 属性
            /// <summary>
            /// 配置文件地址，默认为程序目录下的Conf/WeldaRex.xml
            /// </summary>
            public string ConfPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Conf", "WeldaRex.xml");

            /// <summary>
            /// 配置文件父节点名称,默认WeldaRex
            /// </summary>
            public string ConfParentNodeName = "WeldaRex";        

            /// <summary>
            /// 线程锁
            /// </summary>
            public static readonly object Singleton_Lock = new object();

            /// <summary>
            /// The parameter hides the static field t, so a fresh T is returned for null input but
            /// never stored; Current is the cached path.
            /// </summary>
            public static T GetInstance(T t)
            {
                if (t == null)
                {
                    t = new T();
                }

                return t;
            }

            /// <summary>
            /// 获得单例实例.
            /// </summary>
            public static T Current
            {
                get
                {
                    // Singleton_Lock and t are static in a generic class, so each closed type such
                    // as ConfClass<QMsmq> has its own lock and instance. Because new T() reads the
                    // config file, an exception there leaves t null and the next access tries
                    // again.
                    lock (Singleton_Lock)
                    {
                        if (t == null)
                        {
                            t = new T();
                        }

                        return t;
                    }
                }
            }

            /// <summary>
            /// 配置文件内容
            /// </summary>
            public string ConfContent { get; set; }


            /// <summary>
            /// 配置文件-Xml文档
            /// </summary>
            public XmlDocument doc { get; set; }

            /// <summary>
            /// 用户账号
            /// </summary>
            public string UserName { get; set; }

            /// <summary>
            /// 用户密码
            /// </summary>
            public string UserPwd { get; set; }

            /// <summary>
            /// 接口地址
            /// </summary>
            public string ApiUrl { get; set; }

            /// <summary>
            /// 接口Key
            /// </summary>
            public string ApiKey { get; set; }
            #endregion

            #region 方法
            /// <summary>
            ///  自定义配置文件,根据不同的apiNodeName获取不同的节点下的配置信息
            /// </summary>
            /// <example>
            ///<MngRegXml>
            ///  <ConfPath></ConfPath>
            ///  <ConfParentNodeName></ConfParentNodeName>
            ///  <UserName></UserName>
            ///  <UserPwd></UserPwd>
            ///  <ApiUrl></ApiUrl>
            ///  <ApiKey></ApiKey>
            ///</MngRegXml>
            /// </example>
            /// <param name="ConfPath">配置文件地址</param>
            /// <param name="ConfParentNodeName">配置文件父节点节点</param>
            public ConfClass(string ConfPath, string ConfParentNodeName = "")
            {
                // Blank arguments fall back to the field defaults, e.g. an empty path keeps
                // BaseDirectory/Conf/WeldaRex.xml.
                this.ConfPath = (string.IsNullOrWhiteSpace(ConfPath) ? this.ConfPath : ConfPath);
                this.ConfParentNodeName = (string.IsNullOrWhiteSpace(ConfParentNodeName) ? this.ConfParentNodeName : ConfParentNodeName);
                string className = this.GetType().Name;
                Reader(className);
            }

            /// <summary>
            /// 加载配置文件
            /// </summary>
            /// <param name="apiNodeName">接口名称</param>
            public void Reader(string apiNodeName)
            {
                try
                {
                    if (string.IsNullOrWhiteSpace(ConfPath) || string.IsNullOrWhiteSpace(ConfParentNodeName))
                    {
                        throw new Exception("配置文件地址或者配置文件父节点名称不能为空");
                    }
                    // A missing file is not an error: the properties keep whatever they held,
                    // which is null on a new object.
                    if (!File.Exists(ConfPath))
                    {
                        return;
                    }

                    //文件流异步读取内容解码
                    using (StreamReader srReadContent = new StreamReader(ConfPath))
                    {
                        ConfContent = srReadContent.ReadToEndAsync().Result;
                    }

                    // An empty or whitespace-only file also returns silently, leaving doc unset.
                    if (string.IsNullOrWhiteSpace(ConfContent))
                    {
                        return;
                    }

                    //初始化xml对象
                    doc = new XmlDocument();
                    doc.LoadXml(ConfContent);
                    // For example, parent WeldaRex and class HttpClass give the path
                    // WeldaRex/HttpClass. It is relative to the document node, so the parent
                    // must be the root element.
                    string nodePath = string.Format("{0}/{1}", ConfParentNodeName, apiNodeName);
                    XmlNode nodes = doc.SelectSingleNode(nodePath);
                    if (nodes == null)
                    {
                        throw new Exception("未能找到" + nodePath + "节点");
                    }

                    // Each of the four child nodes must exist; a missing one makes
                    // SelectSingleNode return null and the InnerText access throws, after the
                    // properties above it have already been assigned.
                    UserName = nodes.SelectSingleNode("UserName").InnerText;
                    UserPwd = nodes.SelectSingleNode("UserPwd").InnerText;
                    ApiUrl = nodes.SelectSingleNode("ApiUrl").InnerText;
                    ApiKey = nodes.SelectSingleNode("ApiKey").InnerText;
                }
                catch (Exception ex)
                {
                    // Only the message survives the rewrap, so the inner exception and its stack
                    // trace are dropped.
                    throw new Exception("加载配置文件" + ConfPath + "异常：" + ex.Message);
                }
            }
            #endregion

            #region 字段
            private static T t = default(T);
            #endregion
        }

        /// <summary>
        /// 设计模式
        /// </summary>
        public class DesignPattern : ConfClass<DesignPattern> { }


        /// <summary>
        /// Http请求
        /// </summary>
        public class HttpClass : ConfClass<HttpClass>
        {
            /// <summary>
            /// Get请求
            /// </summary>
            /// <param name="requestUri">请求地址</param>
            /// <param name="timeOut">超时时间s</param>
            /// <returns></returns>
            public HttpResponseMessage HttpGetAsync(string requestUri, int timeOut = 30)
            {
                // Created up front so a failed request still returns an object that carries the
                // error text, with the status of a server error.
                HttpResponseMessage httpResponseMessage = new HttpResponseMessage();
                try
                {
                    using (HttpClient client = new HttpClient())
                    {
                        //指定请求URL并设置请求超时
                        Uri httpUri = new Uri(requestUri);
                        // GetAsync receives the same absolute URI, so the base address adds
                        // nothing; a relative or malformed requestUri throws in the Uri
                        // constructor and becomes a 500 response.
                        client.BaseAddress = httpUri;
                        // HttpClient rejects a zero or negative timeout, so timeOut <= 0 ends in
                        // the catch with a 500 response.
                        client.Timeout = TimeSpan.FromSeconds(timeOut);

                        //异步请求,使用异步而不使用异步await,1.因对性能有影响，2.webapi是异步的，会丢失上下文
                        //不使用绝对异步task,因为内部存在线程抢占和数据同步问题
                        client.GetAsync(requestUri, HttpCompletionOption.ResponseContentRead).ContinueWith(b =>
                        {
                            // b.Result rethrows a failed or timed-out request as an
                            // AggregateException, which Wait wraps again, so the caught message is
                            // the wrapper's generic text.
                            httpResponseMessage = b.Result;
                            return httpResponseMessage;
                        }).Wait();
                    }
                }
                catch (Exception ex)
                {
                    httpResponseMessage.StatusCode = HttpStatusCode.InternalServerError;
                    httpResponseMessage.Content = new StringContent(ex.Message);
                }
                // ResponseContentRead buffers the body before Wait returns, so the content stays
                // readable after the client is disposed; non-success HTTP statuses come back as
                // they are, not as exceptions.
                return httpResponseMessage;
            }

            /// <summary>
            /// Post请求
            /// </summary>
            public void HttpPost()
            {

            }
        }
    }
}
