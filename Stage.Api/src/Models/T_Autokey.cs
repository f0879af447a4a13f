namespace Stage.Api.Models
{
    /// <summary>
    /// 设计的Key值
    /// </summary>
    public class T_Autokey
    {
        /// <summary>
        /// 自增ID
        /// </summary>
        public int AutoId { get; set; }
        /// <summary>
        /// 设计KEY 的 表名
        /// </summary>
        public string TbName { get; set; }
        /// <summary>
        /// KEY 值
        /// </summary>
        public long KeyId { get; set; }
    }
}
