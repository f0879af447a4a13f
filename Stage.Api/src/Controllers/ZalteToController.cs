/*
 * Web API actions routed under "weldarex" that return captcha images, weather, IP location and
 * generated codes. Each action carries a UserValidate attribute naming its ApiKeyId, which gates
 * the request before the body runs. Every action builds a response object, catches any exception
 * and returns that object with a fixed message, so callers always get a normal response body and
 * never an error status. The two captcha actions call ValidateCode directly and mark success
 * themselves. The other three hand the request to PublicClass.ConfClass<T>.Current and return
 * whatever that returns.
 */
using Stage.Api.Extend;
using Stage.Api.OutInterface;
using Stage.Com.Extend;
using Stage.Model;
using System.Linq;
using System.Web.Http;

namespace Stage.Api.Controllers
{
    /// <summary>
    /// 神牛的相关服务
    /// </summary>
    [RoutePrefix("weldarex")]
    public class ZalteToController : ApiController
    {
        /// <summary>
        /// 获取文字验证码
        /// </summary>
        [HttpPost]
        [UserValidate(MoEnumHelper.ApiKeyId.文字验证码)]
        [Route("WenZiValidateCode")]
        public MoValidateCodeResponse GetWenZiValidateCode(MoValidateCodeRequest request)
        {
            MoValidateCodeResponse res = new MoValidateCodeResponse();
            try
            {
                string valideCode = string.Empty;
                // valideCode is filled through ref while the image bytes are returned. Both are
                // needed, because the answer text goes back to the caller in res.Code beside the
                // image.
                res.CodeStream = ValidateCode.GetValidateCodeStream(ref valideCode, "", 4, 18, 120, 30);
                // An empty answer or zero-length image is treated as failure, and Status is then
                // left without the success value. A null stream would throw here and reach the
                // catch, which gives the same message.
                if (string.IsNullOrWhiteSpace(valideCode) || res.CodeStream.Length <= 0)
                {
                    res.Msg = "获取验证码失败，请稍后重试";
                    return res;
                }
                res.Code = valideCode;
                res.Status = (int)MoEnumHelper.EmApiStatus.成功;
            }
            catch (System.Exception)
            {
                res.Msg = "获取验证码失败，请稍后重试";
            }

            return res;

        }
        /// <summary>
        /// 获取图片验证
        /// </summary>
        [HttpPost]
        [UserValidate(MoEnumHelper.ApiKeyId.图片验证码)]
        [Route("TuPianValidateCode")]
        public MoValidateCodeResponse GetTuPianValidateCode(MoValidateCodeRequest request)
        {
            MoValidateCodeResponse res = new MoValidateCodeResponse();
            try
            {
                // The initial pick supplies IndexType. That is later returned as res.Code and also
                // drives which images are drawn.
                var initImg = ValidateCode.GetInitImgCode();
                if (initImg == null || string.IsNullOrWhiteSpace(initImg.IndexType))
                {
                    res.Msg = "获取验证码失败，请稍后重试";
                    return res;
                }
                var ImgCodes = new System.Collections.Generic.List<Stage.Com.Extend.MoImgCode>();
                // ImgCodes is filled through ref with every image placed on the picture. The
                // stream is the rendered composite.
                res.CodeStream = ValidateCode.CreateImgValidateStream(initImg.IndexType, ref ImgCodes, 283, 181, 8);
                if (ImgCodes.Count <= 0 || res.CodeStream.Length <= 0 || ImgCodes.Count <= 0)
                {
                    res.Msg = "获取验证码失败，请稍后重试";
                    return res;
                }
                // Only images flagged IsChoice are copied into the response. They are mapped from
                // the Stage.Com.Extend type to the Stage.Model type field by field.
                foreach (var item in ImgCodes.Where(b => b.IsChoice))
                {
                    res.ImgCode.Add(new Stage.Model.MoImgCode
                    {
                        ImgUrl = item.ImgUrl,
                        Index = item.Index,
                        IndexType = item.IndexType,
                        IsChoice = item.IsChoice,
                        Point_A = item.Point_A,
                        Point_B = item.Point_B
                    });
                }
                res.Code = initImg.IndexType;
                res.Status = (int)MoEnumHelper.EmApiStatus.成功;
            }
            catch (System.Exception)
            {
                res.Msg = "获取验证码失败，请稍后重试";
            }

            return res;

        }
        /// <summary>
        /// 获取天气信息
        /// </summary>
        [HttpPost]
        [UserValidate(MoEnumHelper.ApiKeyId.天气情况)]
        [Route("GetWeather")]
        public MoWeatherResponse GetWeather(MoWeatherRequest request)
        {
            MoWeatherResponse res = new MoWeatherResponse();
            try
            {
                // On success, res is replaced by the object the call returns. If the call throws,
                // the object created above is returned instead, carrying only the message.
                res = PublicClass.ConfClass<GaoDeWebApi>.Current.GetWeather(request);
            }
            catch (System.Exception)
            {
                res.Msg = "数据信息异常，请稍后重试";
            }

            return res;

        }
        /// <summary>
        /// 获取IP位置信息
        /// </summary>
        [HttpPost]
        [UserValidate(MoEnumHelper.ApiKeyId.IP定位)]
        [Route("GetCityByIP")]
        public MoPositionResponse GetCityByIP(MoPositionRequest request)
        {
            MoPositionResponse res = new MoPositionResponse();
            try
            {
                // Same pattern as GetWeather: the returned object replaces res, and on an
                // exception the fresh response carries the message.
                res = PublicClass.ConfClass<GaoDeWebApi>.Current.GetCityByIP(request);
            }
            catch (System.Exception)
            {
                res.Msg = "数据信息异常，请稍后重试";
            }

            return res;
        }

        /// <summary>
        /// 生成二维码接口
        /// </summary>
        [HttpPost]
        [UserValidate(MoEnumHelper.ApiKeyId.生成二维码)]
        [Route("Create2WeiMa")]
        public Mo2WeiMaResponse Create2WeiMa(Mo2WeiMaRequest request)
        {
            Mo2WeiMaResponse res = new Mo2WeiMaResponse();
            try
            {
                // Same replacement pattern, using the WeiMa2Api instance from ConfClass instead of
                // GaoDeWebApi.
                res = PublicClass.ConfClass<WeiMa2Api>.Current.Create2WeiMa(request);
            }
            catch (System.Exception)
            {
                res.Msg = "数据信息异常，请稍后重试";
            }

            return res;

        }

    }
}
