using System;
using System.Collections.Generic;
using System.Drawing;
using System.Security.Policy;

namespace Stage.Model
{
    /// <summary>
    /// 获取验证码
    /// </summary>
    public class MoValidateCodeResponse : MoZalteToBaseResponse
    {
        public List<MoImgCode> ImgCode;
        public MoValidateCodeResponse()
        {
            // Created here so callers can add images without a null check; the public field can
            // still be reassigned to null.
            this.ImgCode = new List<MoImgCode>();
        }
        private string takeIndex;
        public string Code { get => takeIndex; set => takeIndex = value; }
        /// <summary>
        /// Image bytes are null until assigned; nothing here fills them.
        /// </summary>
        private byte[] takeStream;
        public byte[] CodeStream { get => takeStream; set => takeStream = value; }
    }
    /// <summary>
    /// 验证图片
    /// </summary>
    public class MoImgCode
    {
        private string takeIndex;
        public string Index { get => takeIndex; set => takeIndex = value; }
        private string takeIndexType;
        public string IndexType { get => takeIndexType; set => takeIndexType = value; }
        private string takeImgUrl;
        public string ImgUrl { get => takeImgUrl; set => takeImgUrl = value; }
        /// <summary>
        /// Point is a struct, so an unset point reads as (0,0) and cannot be told apart from a real
        /// origin click.
        /// </summary>
        private Point takePoint_A;
        public Point Point_A { get => takePoint_A; set => takePoint_A = value; }
        private Point takePoint_B;
        public Point Point_B { get => takePoint_B; set => takePoint_B = value; }
        private bool takeIsChoice;
        public bool IsChoice { get => takeIsChoice; set => takeIsChoice = value; }
    }
}
