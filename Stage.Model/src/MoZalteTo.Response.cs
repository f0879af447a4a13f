/*
 * Carries the result of a code request: a base response plus a code string, its raw bytes, and a
 * list of image entries, each with an index, a type, a URL, two points and a selection flag.
 */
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
            // Starting with an empty list lets callers add image entries at once without a null
            // check.
            this.ImgCode = new List<MoImgCode>();
        }
        private string code;
        public string Code { get => code; set => code = value; }
        private byte[] codeStream;
        public byte[] CodeStream { get => codeStream; set => codeStream = value; }
    }
    /// <summary>
    /// 验证图片
    /// </summary>
    public class MoImgCode
    {
        private string index;
        public string Index { get => index; set => index = value; }
        private string indexType;
        public string IndexType { get => indexType; set => indexType = value; }
        private string imgUrl;
        public string ImgUrl { get => imgUrl; set => imgUrl = value; }
        private Point point_a;
        /// <summary>
        /// Point is a struct, so an unset point reads as (0,0) rather than null.
        /// </summary>
        public Point Point_A { get => point_a; set => point_a = value; }
        private Point point_b;
        public Point Point_B { get => point_b; set => point_b = value; }
        private bool isChoice;
        public bool IsChoice { get => isChoice; set => isChoice = value; }
    }
}
