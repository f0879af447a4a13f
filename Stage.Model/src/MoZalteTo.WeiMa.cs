namespace Stage.Model
{
    /// <summary>
    /// 获取二维码的请求
    /// </summary>
    public class Mo2WeiMaRequest : MoZalteToBaseRequest
    {
        private string takeContent;
        /// <summary>
        /// The logo is optional, so this may stay null when no logo is wanted.
        /// </summary>
        private byte[]  takeLogoStream;
        public string Content { get => takeContent; set => takeContent = value; }
        public byte[] LogoStream { get => takeLogoStream; set => takeLogoStream = value; }
    }

    /// <summary>
    /// 获取二维码的返回
    /// </summary>
    public class Mo2WeiMaResponse : MoZalteToBaseResponse
    {
        /// <summary>
        /// Holds the encoded image bytes. The download URL is a separate string.
        /// </summary>
        private byte[] takeStream2WeiMa;
        private string takeWeiMa2DownUrl;

        public byte[] Stream2WeiMa { get => takeStream2WeiMa; set => takeStream2WeiMa = value; }
        public string WeiMa2DownUrl { get => takeWeiMa2DownUrl; set => takeWeiMa2DownUrl = value; }
    }
}
