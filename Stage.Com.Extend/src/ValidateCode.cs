using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace Stage.Com.Extend
{
    /// <summary>
    /// 验证码图片
    /// </summary>
    public static class ValidateCode
    {
        /// <summary>
        /// 图片验证码的图片: one folder per category (IndexType), one PNG per picture (Index).
        /// </summary>
        public static string ImgCodePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Content", "ImgCode");

        /// <summary>
        /// Characters of a random code, without the look-alikes 0, O, 1 and I.
        /// </summary>
        private const string CodeChars = "23456789ABCDEFGHJKLMNPQRSTUVWXYZ";

        private static readonly Random random = new Random();

        /// <summary>
        /// 文字验证码: fixedCode such as "1|2|3|4" draws those characters, an empty one a random
        /// code of length characters. The code drawn is given back through code.
        /// </summary>
        /// <returns>JPEG</returns>
        public static byte[] GetValidateCodeStream(ref string code, string fixedCode, int length, int fontSize, int width, int height)
        {
            string[] chars = string.IsNullOrWhiteSpace(fixedCode)
                ? Enumerable.Range(0, length).Select(i => CodeChars[Next(CodeChars.Length)].ToString()).ToArray()
                : fixedCode.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            code = string.Join(string.Empty, chars);

            using (var bitmap = new Bitmap(width, height))
            using (var graphics = Graphics.FromImage(bitmap))
            using (var font = new Font(FontFamily.GenericSansSerif, fontSize, FontStyle.Bold, GraphicsUnit.Pixel))
            {
                graphics.Clear(Color.White);
                //干扰线
                for (int i = 0; i < 6; i++)
                {
                    graphics.DrawLine(Pens.Silver, Next(width), Next(height), Next(width), Next(height));
                }
                float step = (float)width / chars.Length;
                for (int i = 0; i < chars.Length; i++)
                {
                    graphics.DrawString(chars[i], font, Brushes.DarkBlue, step * i + step / 4, (height - fontSize) / 2 + Next(5) - 2);
                }
                return ToJpeg(bitmap);
            }
        }

        /// <summary>
        /// 随机选择一张图片, whose IndexType is the category the user must pick.
        /// </summary>
        public static MoImgCode GetInitImgCode()
        {
            var imgCodes = GetImgCodes();
            return imgCodes.Count <= 0 ? new MoImgCode() : imgCodes[Next(imgCodes.Count)];
        }

        /// <summary>
        /// 图片验证码: count tiles in a grid over width x height, each a random picture; at least
        /// one tile is of indexType. codes gets every tile with its corners in pixels and
        /// IsChoice where it is of indexType.
        /// </summary>
        /// <returns>JPEG</returns>
        public static byte[] CreateImgValidateStream(string indexType, ref List<MoImgCode> codes, int width, int height, int count)
        {
            var imgCodes = GetImgCodes();
            var choices = imgCodes.Where(b => b.IndexType == indexType).ToList();
            int rows = Math.Max(1, (int)Math.Sqrt(count * height / (double)width));
            int cols = (count + rows - 1) / rows;
            int tileWidth = width / cols, tileHeight = height / rows;

            var tiles = Enumerable.Range(0, count).Select(i => imgCodes[Next(imgCodes.Count)]).ToList();
            if (choices.Count > 0 && !tiles.Any(b => b.IndexType == indexType))
            {
                tiles[Next(count)] = choices[Next(choices.Count)];
            }

            codes = new List<MoImgCode>();
            using (var bitmap = new Bitmap(width, height))
            using (var graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.White);
                for (int i = 0; i < count; i++)
                {
                    var a = new Point(i % cols * tileWidth, i / cols * tileHeight);
                    using (var image = Image.FromFile(PicturePath(tiles[i])))
                    {
                        graphics.DrawImage(image, a.X, a.Y, tileWidth, tileHeight);
                    }
                    codes.Add(new MoImgCode
                    {
                        Index = tiles[i].Index,
                        IndexType = tiles[i].IndexType,
                        ImgUrl = tiles[i].ImgUrl,
                        Point_A = a,
                        Point_B = new Point(a.X + tileWidth, a.Y + tileHeight),
                        IsChoice = tiles[i].IndexType == indexType
                    });
                }
                return ToJpeg(bitmap);
            }
        }

        /// <summary>
        /// Every picture under ImgCodePath, ImgUrl being its address on the site.
        /// </summary>
        private static List<MoImgCode> GetImgCodes()
        {
            if (!Directory.Exists(ImgCodePath))
            {
                return new List<MoImgCode>();
            }
            return Directory.GetDirectories(ImgCodePath).SelectMany(dir => Directory.GetFiles(dir, "*.png").Select(file => new MoImgCode
            {
                IndexType = Path.GetFileName(dir),
                Index = Path.GetFileNameWithoutExtension(file),
                ImgUrl = string.Format("/Content/ImgCode/{0}/{1}", Path.GetFileName(dir), Path.GetFileName(file))
            })).OrderBy(b => b.IndexType).ThenBy(b => b.Index).ToList();
        }

        private static string PicturePath(MoImgCode imgCode)
        {
            return Path.Combine(ImgCodePath, imgCode.IndexType, imgCode.Index + ".png");
        }

        private static int Next(int max)
        {
            lock (random)
            {
                return random.Next(max);
            }
        }

        private static byte[] ToJpeg(Bitmap bitmap)
        {
            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Jpeg);
                return stream.ToArray();
            }
        }
    }
}
