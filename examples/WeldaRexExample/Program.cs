/*
 * Calls each of the five WeldaRexClient methods in turn against one API address and prints the
 * status, message and main fields of every answer. Each call is waited on through Result, so the
 * calls run one after another. Byte payloads are printed only as their length.
 */
using System;
using System.Linq;
using Stage.Model;
using WeldaRex.SDK;

namespace WeldaRexExample
{
    /// <summary>
    /// Calls the site's five APIs through WeldaRexClient as the seeded API user, and prints what comes back.
    /// Usage: WeldaRexExample.exe [apiUrl], by default http://localhost:1001/weldarex.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // The API address is the first command-line argument when one is given, and any
            // further arguments are ignored.
            var client = new WeldaRexClient("demo_user", "your_password", "your_token_key", args.Length > 0 ? args[0] : "http://localhost:1001/weldarex");

            var wenZi = client.GetWenZiValidateCodeAsync().Result;
            Console.WriteLine("文字验证码: status {0} {1}, code {2}, {3} bytes", wenZi.Status, wenZi.Msg, wenZi.Code, Bytes(wenZi.CodeStream));

            var tuPian = client.GetTuPianValidateCodeAsync().Result;
            // Each tile is printed as its two corners, Point_A then Point_B, and the tiles are
            // separated by spaces.
            Console.WriteLine("图片验证码: status {0} {1}, pick {2}, {3} bytes, tiles {4}", tuPian.Status, tuPian.Msg, tuPian.Code, Bytes(tuPian.CodeStream),
                string.Join(" ", tuPian.ImgCode.Select(b => string.Format("({0},{1})-({2},{3})", b.Point_A.X, b.Point_A.Y, b.Point_B.X, b.Point_B.Y))));

            var weather = client.GetWeather(new MoWeatherRequest { City = "北京" }).Result;
            Console.WriteLine("天气情况: status {0} {1}, {2} {3} {4} {5} {6}{7} 湿度{8} {9}", weather.Status, weather.Msg, weather.Province, weather.City,
                weather.Weather, weather.Temperature, weather.Winddirection, weather.Windpower, weather.Humidity, weather.CreateTime);

            var position = client.GetCityByIP(new MoPositionRequest { Ip = "114.247.50.2" }).Result;
            Console.WriteLine("IP定位: status {0} {1}, {2} {3} {4} {5}", position.Status, position.Msg, position.Province, position.City, position.CityCode, position.RectanglePosition);

            var weiMa = client.Create2WeiMa(new Mo2WeiMaRequest { Content = "http://localhost:1001/" }).Result;
            Console.WriteLine("生成二维码: status {0} {1}, {2} bytes of PNG", weiMa.Status, weiMa.Msg, Bytes(weiMa.Stream2WeiMa));
        }

        private static int Bytes(byte[] bytes)
        {
            // A missing byte array is printed as 0 rather than failing on Length.
            return bytes == null ? 0 : bytes.Length;
        }
    }
}
