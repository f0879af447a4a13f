/*
 * Turns request text into a QR code PNG, returned as bytes in Mo2WeiMaResponse. Failures never
 * escape as exceptions; they come back in Msg, and Status is set to 成功 only once the bytes are
 * stored.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using QRCoder;
using Stage.Model;
using static Stage.Com.Extend.PublicClass;

namespace Stage.Api.OutInterface
{
    /// <summary>
    /// 二维码接口
    /// </summary>
    public class WeiMa2Api : ConfClass<WeiMa2Api>
    {
        /// <summary>
        /// 生成二维码: a PNG of a QR code of request.Content, with LogoStream drawn in its centre
        /// when given.
        /// </summary>
        public Mo2WeiMaResponse Create2WeiMa(Mo2WeiMaRequest request)
        {
            var response = new Mo2WeiMaResponse();
            try
            {
                // A null request also fails here, and the exception is caught below.
                if (string.IsNullOrWhiteSpace(request.Content))
                {
                    response.Msg = "二维码内容不能为空";
                    return response;
                }
                // Level H recovers about 30 percent of damaged modules, which leaves room for the
                // logo over the centre.
                using (var generator = new QRCodeGenerator())
                using (var data = generator.CreateQrCode(request.Content, QRCodeGenerator.ECCLevel.H))
                using (var qrCode = new QRCode(data))
                using (var logo = request.LogoStream == null ? null : new Bitmap(new MemoryStream(request.LogoStream)))
                using (var image = qrCode.GetGraphic(10, Color.Black, Color.White, logo))
                using (var stream = new MemoryStream())
                {
                    image.Save(stream, ImageFormat.Png);
                    response.Stream2WeiMa = stream.ToArray();
                }
                response.Status = (int)MoEnumHelper.EmApiStatus.成功;
            }
            catch (Exception e)
            {
                response.Msg = e.Message;
            }
            return response;
        }
    }
}
