using System;
using System.Drawing;

namespace Stage.Com.Extend
{
    /// <summary>
    /// 验证码文字图片信息
    /// </summary>
    public class MoImgCode
    {

        /// <summary>
        /// 序列
        /// </summary>
        private string index;
        /// <summary>
        /// 序列
        /// </summary>
        public string Index { get { return index; } set { index = value; } }

        /// <summary>
        /// 序列类型
        /// </summary>
        private string indexType;
        /// <summary>
        /// 序列类型
        /// </summary>
        public string IndexType { get { return indexType; } set { indexType = value; } }

        /// <summary>
        /// 图片路径
        /// </summary>
        private string imgUrl;
        /// <summary>
        /// 图片路径
        /// </summary>
        public string ImgUrl { get { return imgUrl; } set { imgUrl = value; } }

        /// <summary>
        /// 开始坐标
        /// </summary>
        private Point point_a = new Point();
        /// <summary>
        /// 开始坐标
        /// </summary>
        public Point Point_A { get { return point_a; } set { point_a = value; } }

        /// <summary>
        /// 结束坐标
        /// </summary>
        private Point point_b = new Point();
        /// <summary>
        /// 结束坐标
        /// </summary>
        public Point Point_B { get { return point_b; } set { point_b = value; } }

        /// <summary>
        /// 是否激活状态
        /// </summary>
        private bool isChoice = false;
        /// <summary>
        /// 是否激活状态
        /// </summary>
        public bool IsChoice { get { return isChoice; } set { isChoice = value; } }
    }
}
