/*
 * Nested enums give named integer codes, and each one is referenced through the outer class, for
 * example MoEnumHelper.EmStatus; the entity status fields are plain ints, so using these codes
 * takes a cast.
 */
namespace Stage.Model
{
    /// <summary>
    /// 枚举常量类
    /// </summary>
    public class MoEnumHelper
    {
        /// <summary>
        /// 接口管理表是否正常1正常0禁用
        /// </summary>
        public enum EmStatus
        {
            禁用 = 0,
            启用 = 1,
        }

        /// <summary>
        /// Holds only the value 2 and is kept apart from EmStatus, whose values are 0 and 1, so
        /// comparing values across the two enums needs casts to int.
        /// </summary>
        public enum EmStatusExtend
        {
            删除 = 2
        }

        /// <summary>
        /// 问题类型1单选2多选3文本
        /// </summary>
        public enum EmQuestionType
        {
            单选 = 1,
            多选 = 2,
            文本 = 3
        }

        /// <summary>
        /// 答案选择
        /// </summary>
        public enum EmAnswerCode
        {
            /// <summary>
            /// The letters map to 1 through 8, so no member has the value 0, and
            /// default(EmAnswerCode) is not a named member.
            /// </summary>
            A = 1,
            B = 2,
            C = 3,
            D = 4,
            E = 5,
            F = 6,
            G = 7,
            H = 8
        }

        /// <summary>
        /// api接口状态1成功0失败
        /// </summary>
        public enum EmApiStatus
        {
            失败 = 0,
            成功 = 1
        }

        /// <summary>
        /// 验证状态值
        /// </summary>
        public enum EmIsOk
        {
            否 = 0,
            是 = 1
        }

        /// <summary>
        /// 验证码接口KeyId
        /// </summary>
        public enum ApiKeyId
        {
            /// <summary>
            /// Numbering starts at 1, so a zero or unset key id matches no member.
            /// </summary>
            文字验证码 = 1,
            图片验证码 = 2,
            天气情况 = 3,
            IP定位 = 4,
            生成二维码 = 5,
        }
    }
}
