namespace Stage.Model
{
    /// <summary>
    /// 获取天气的请求
    /// </summary>
    public class MoWeatherRequest : MoZalteToBaseRequest
    {
        /// <summary>
        /// Held as raw text; nothing here trims or checks it, so an empty or null city passes
        /// through unchanged.
        /// </summary>
        private string takeCity;

        public string City { get => takeCity; set => takeCity = value; }
    }

    /// <summary>
    /// 获取天气的返回
    /// </summary>
    public class MoWeatherResponse : MoZalteToBaseResponse
    {
        /// <summary>
        /// Every value is a plain string with no unit or number parsing. Callers must convert
        /// temperature, humidity and wind values themselves.
        /// </summary>
        private string takeProvince;
        private string takeCity;
        private string takeCityCode;
        private string takeWeather;
        private string takeTemperature;
        private string takeWinddirection;
        private string takeWindpower;
        private string takeHumidity;
        /// <summary>
        /// Kept as text, not DateTime, so its format is whatever the producer wrote.
        /// </summary>
        private string takeCreateTime;

        public string Province { get => takeProvince; set => takeProvince = value; }
        public string City { get => takeCity; set => takeCity = value; }
        public string CityCode { get => takeCityCode; set => takeCityCode = value; }
        public string Weather { get => takeWeather; set => takeWeather = value; }
        public string Temperature { get => takeTemperature; set => takeTemperature = value; }
        public string Winddirection { get => takeWinddirection; set => takeWinddirection = value; }
        public string Windpower { get => takeWindpower; set => takeWindpower = value; }
        public string Humidity { get => takeHumidity; set => takeHumidity = value; }
        public string CreateTime { get => takeCreateTime; set => takeCreateTime = value; }
    }

    /// <summary>
    /// 获取地理位置请求
    /// </summary>
    public class MoPositionRequest : MoZalteToBaseRequest
    {
        /// <summary>
        /// Not parsed or validated here; any string, including an empty one, is accepted.
        /// </summary>
        private string takeIp;
        public string Ip { get => takeIp; set => takeIp = value; }
    }
    /// <summary>
    /// 获取地理位置的返回
    /// </summary>
    public class MoPositionResponse : MoZalteToBaseResponse
    {
        private string takeProvince;
        private string takeCity;
        private string takeCityCode;
        /// <summary>
        /// A single string; its coordinate layout is not parsed or checked by this class.
        /// </summary>
        private string takeRectanglePosition;
        public string Province { get => takeProvince; set => takeProvince = value; }
        public string City { get => takeCity; set => takeCity = value; }
        public string CityCode { get => takeCityCode; set => takeCityCode = value; }
        public string RectanglePosition { get => takeRectanglePosition; set => takeRectanglePosition = value; }

    }
}
