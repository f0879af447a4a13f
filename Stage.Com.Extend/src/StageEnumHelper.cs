namespace Stage.Com.Extend
{
    /// <summary>
    /// 枚举集合
    /// </summary>
    public class StageEnumHelper
    {
        /// <summary>
        /// 公共状态
        /// </summary>
        public enum ComStatus
        {
            /// <summary>
            /// 厂牌废除
            /// </summary>
            禁用 = 0,
            /// <summary>
            /// 厂牌生效
            /// </summary>
            启用 = 1
        }

        /// <summary>
        /// 公共性别
        /// </summary>
        public enum ComSex
        {
            /// <summary>
            /// Matches the bool Sex in MoUserData: false is 0, true is 1.
            /// </summary>
            女 = 0,
            男 = 1,
        }
    }
}
