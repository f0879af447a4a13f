/*
 * Runs two HTTP GET lookups against a configured web service: current weather for a city and
 * location for an IP address. Each method checks its one input, builds a query URL from ApiUrl,
 * ApiKey and that input, blocks on the reply, deserializes the JSON into the nested reply classes
 * and copies fields onto its response. Failures come back as Msg on the response, not as
 * exceptions; Status is set only after status "1" and a full mapping.
 */
using Newtonsoft.Json;
using static Stage.Com.Extend.PublicClass;
using Stage.Model;
using System;
using System.Linq;
using System.Web;

namespace Stage.Api.OutInterface
{
    /// <summary>
    /// 高德接口
    /// </summary>
    public class GaoDeWebApi : ConfClass<GaoDeWebApi>
    {
        public GaoDeWebApi() : base(string.Empty, string.Empty)
        { }

        /// <summary>
        /// 获取天气信息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public MoWeatherResponse GetWeather(MoWeatherRequest request)
        {
            // Created before the try so the continuation and the catch both fill the same object,
            // which is the one finally returned.
            var response = new MoWeatherResponse();
            try
            {
                // A blank city returns at once with only Msg set and no request sent.
                if (string.IsNullOrWhiteSpace(request.City))
                {
                    response.Msg = "城市信息不能为空";
                    return response;
                }
                string respStr = string.Empty;
           
                // Wait blocks until the continuation finishes, so the returns inside the lambda
                // only end the lambda; the method then returns the shared response below.
                HttpClass.Current.HttpGetAsync(string.Format("{0}/weather/weatherInfo?key={1}&city={2}", ApiUrl, ApiKey, request.City), 30).Content.ReadAsStringAsync().ContinueWith(t =>
                {
                    respStr = t.Result;
                    if (string.IsNullOrWhiteSpace(respStr))
                    {
                        response.Msg = "获取信息失败，请稍后重试";
                        return response;
                    }
                    var rootObj = JsonConvert.DeserializeObject<Rootobject>(respStr);
                    // Only status "1" counts as success; any other value leaves Status unset.
                    if (rootObj.status != "1")
                    {
                        response.Msg = "获取信息失败，请稍后重试";
                        return response;
                    }
                    // Takes the first live entry; with an empty array life is null, the field
                    // reads below throw, and the catch reports the exception message.
                    var life = rootObj.lives.Take(1).SingleOrDefault();
                    response.Province = life.province;
                    response.City = life.city;
                    response.CityCode = life.adcode;
                    response.Weather = life.weather;
                    // A temperature of "25" becomes "25℃".
                    response.Temperature = life.temperature + "℃";
                    // Appends 风 only when missing: "东北" becomes "东北风", while "无风向" is kept as is.
                    response.Winddirection = life.winddirection.Contains("风") ? life.winddirection : life.winddirection + "风";
                    response.Windpower = life.windpower;
                    response.Humidity = life.humidity;
                    response.CreateTime = life.reporttime;

                    response.Status = (int)MoEnumHelper.EmApiStatus.成功;
                    return response;
                }).Wait();
            }
            catch (Exception e)
            {
                // Any exception, including one raised in the continuation and surfaced by Wait,
                // becomes Msg; fields already copied stay on the response.
                response.Msg = e.Message;
            }
            return response;
        }

        /// <summary>
        /// 根据IP获取城市
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public MoPositionResponse GetCityByIP(MoPositionRequest request)
        {
            var response = new MoPositionResponse();
            try
            {
                if (string.IsNullOrWhiteSpace(request.Ip))
                {
                    response.Msg = "Ip不能为空";
                    return response;
                }
                string respStr = string.Empty;

                // Same flow as GetWeather, but the IP reply is flat, so fields are read straight
                // off the root object.
                HttpClass.Current.HttpGetAsync(string.Format("{0}/ip?key={1}&ip={2}", ApiUrl, ApiKey, request.Ip), 30).Content.ReadAsStringAsync().ContinueWith(t =>
                {
                    respStr = t.Result;
                    if (string.IsNullOrWhiteSpace(respStr))
                    {
                        response.Msg = "获取信息失败，请稍后重试";
                        return response;
                    }
                    var rootObj = JsonConvert.DeserializeObject<IpRootobject>(respStr);
                    if (rootObj.status != "1")
                    {
                        response.Msg = "获取信息失败，请稍后重试";
                        return response;
                    }
                    response.Province = rootObj.province;
                    response.City = rootObj.city;
                    response.CityCode = rootObj.adcode;
                    // The rectangle string is passed through unparsed.
                    response.RectanglePosition = rootObj.rectangle;

                    response.Status = (int)MoEnumHelper.EmApiStatus.成功;
                    return response;
                }).Wait();
            }
            catch (Exception e)
            {
                response.Msg = e.Message;
            }
            return response;
        }


        /// <summary>
        /// Mirrors the weather reply's JSON keys; every value, including status and count, is kept
        /// as a string.
        /// </summary>
        public class Rootobject
        {
            public string status { get; set; }
            public string count { get; set; }
            public string info { get; set; }
            public string infocode { get; set; }
            public Life[] lives { get; set; }
        }

        public class Life
        {
            public string province { get; set; }
            public string city { get; set; }
            public string adcode { get; set; }
            public string weather { get; set; }
            public string temperature { get; set; }
            public string winddirection { get; set; }
            public string windpower { get; set; }
            public string humidity { get; set; }
            public string reporttime { get; set; }
        }


        /// <summary>
        /// Mirrors the IP reply, which carries its location fields at the root rather than in an
        /// array.
        /// </summary>
        public class IpRootobject
        {
            public string status { get; set; }
            public string info { get; set; }
            public string infocode { get; set; }
            public string province { get; set; }
            public string city { get; set; }
            public string adcode { get; set; }
            public string rectangle { get; set; }
        }
    }
}
