namespace Stage.Model
{
    /// <summary>
    /// 接口请求基本类
    /// </summary>
    public class MoZalteToBaseRequest
    {
        /// <summary>
        /// 接口账号
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 接口密码
        /// </summary>
        public string UserPwd { get; set; }

        /// <summary>
        /// Token
        /// </summary>
        public string Token { get; set; }
    }
}
