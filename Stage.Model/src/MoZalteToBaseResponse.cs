namespace Stage.Model
{
    /// <summary>
    ///  接口返回基本类
    /// </summary>
    public class MoZalteToBaseResponse
    {
        /// <summary>
        /// 码状态
        /// 1成功2参数错误3试用key不支持此方法4未验证5未知方法6请求频率超限7处理失败8账户未设置9余额不足10账号没有授权，请联系管理人员添加权限11调用超过单个apikey可调用最大次数12账户被停用
        /// </summary>
        public int Status { get; set; }

        /// <summary>
        /// 信息
        /// </summary>
        public string Msg { get; set; }
    }
}
