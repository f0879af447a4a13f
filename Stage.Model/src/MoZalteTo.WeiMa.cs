/*
 * Request and response shapes for a code image: the request sends content text plus logo bytes,
 * and the response returns image bytes and a download URL.
 */
namespace Stage.Model
{
    /// <summary>
    /// 获取二维码的请求
    /// </summary>
    public class Mo2WeiMaRequest : MoZalteToBaseRequest
    {
        private string content;
        private byte[]  logoStream;
        public string Content { get => content; set => content = value; }
        public byte[] LogoStream { get => logoStream; set => logoStream = value; }
    }

    /// <summary>
    /// 获取二维码的返回
    /// </summary>
    public class Mo2WeiMaResponse : MoZalteToBaseResponse
    {
        private byte[] stream2WeiMa;
        private string weiMa2DownUrl;

        /// <summary>
        /// The setter keeps the array reference it is given, so later changes to that array show
        /// through this property.
        /// </summary>
        public byte[] Stream2WeiMa { get => stream2WeiMa; set => stream2WeiMa = value; }
        public string WeiMa2DownUrl { get => weiMa2DownUrl; set => weiMa2DownUrl = value; }
    }
}
