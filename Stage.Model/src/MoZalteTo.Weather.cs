/*
 * Defines the data shapes for weather and location lookups: each request derives from the shared
 * base request and carries one input, a city name or an IP, and each response derives from the
 * shared base response and returns its fields as plain strings. Every property is a simple get/set
 * over a private field with no parsing or checks, so unset values stay null.
 */
namespace Stage.Model
{
    /// <summary>
    /// 获取天气的请求
    /// </summary>
    public class MoWeatherRequest : MoZalteToBaseRequest
    {
        private string city;

        /// <summary>
        /// Stored as given; an empty or unknown city is not rejected by this type.
        /// </summary>
        public string City { get => city; set => city = value; }
    }

    /// <summary>
    /// 获取天气的返回
    /// </summary>
    public class MoWeatherResponse : MoZalteToBaseResponse
    {
        private string province;
        private string city;
        private string cityCode;
        private string weather;
        private string temperature;
        private string winddirection;
        private string windpower;
        private string humidity;
        private string createTime;

        public string Province { get => province; set => province = value; }
        public string City { get => city; set => city = value; }
        public string CityCode { get => cityCode; set => cityCode = value; }
        public string Weather { get => weather; set => weather = value; }
        /// <summary>
        /// Temperature, wind and humidity are kept as text, so any units or number format set on
        /// them pass through unchanged.
        /// </summary>
        public string Temperature { get => temperature; set => temperature = value; }
        public string Winddirection { get => winddirection; set => winddirection = value; }
        public string Windpower { get => windpower; set => windpower = value; }
        public string Humidity { get => humidity; set => humidity = value; }
        public string CreateTime { get => createTime; set => createTime = value; }
    }

    /// <summary>
    /// 获取地理位置请求
    /// </summary>
    public class MoPositionRequest : MoZalteToBaseRequest
    {
        private string ip;
        public string Ip { get => ip; set => ip = value; }
    }
    /// <summary>
    /// 获取地理位置的返回
    /// </summary>
    public class MoPositionResponse : MoZalteToBaseResponse
    {
        private string province;
        private string city;
        private string cityCode;
        private string rectanglePosition;
        public string Province { get => province; set => province = value; }
        public string City { get => city; set => city = value; }
        public string CityCode { get => cityCode; set => cityCode = value; }
        /// <summary>
        /// Held as one string; its inner structure is not parsed by this type.
        /// </summary>
        public string RectanglePosition { get => rectanglePosition; set => rectanglePosition = value; }

    }
}
