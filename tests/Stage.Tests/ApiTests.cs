/*
 * Drives the site's API end to end, as the seeded API user, in two ways: through WeldaRexClient,
 * which covers the successful calls and the client's own checks, and through raw JSON posts, which
 * reach the server's checks. The SDK assembly is referenced under an extern alias, so its
 * Stage.Model types are reached through SdkModel and cannot clash with types of the same name.
 * Every test needs the site to be running at ApiUrl.
 */
extern alias sdk;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;
using sdk::WeldaRex.SDK;
using sdk::WeldaRex.SDK.Extend;
using Xunit;
using ZXing;
using SdkModel = sdk::Stage.Model;

namespace Stage.Tests
{
    /// <summary>
    /// The site's API (weldarex/...) through WeldaRexClient, as the seeded API user.
    /// </summary>
    public class ApiTests : TestBase
    {
        private const string ApiUrl = "http://localhost:1001/weldarex";
        private readonly WeldaRexClient client = new WeldaRexClient("demo_user", "your_password", "your_token_key", ApiUrl);

        [Fact]
        public void Captchas()
        {
            var wenZi = client.GetWenZiValidateCodeAsync().Result;
            Assert.Equal(1, wenZi.Status);
            Assert.Matches("^[2-9A-Z]{4}$", wenZi.Code);
            // Every JPEG file starts with the byte 0xFF, so this checks that the text captcha is a
            // JPEG.
            Assert.Equal(0xFF, wenZi.CodeStream[0]);

            var tuPian = client.GetTuPianValidateCodeAsync().Result;
            Assert.Equal(1, tuPian.Status);
            Assert.NotEmpty(tuPian.ImgCode);
            Assert.All(tuPian.ImgCode, b =>
            {
                // Every returned tile belongs to the asked category and is marked chosen. Its
                // right edge lies to the right of its left edge, and the tile fits within a 283 by
                // 181 image.
                Assert.Equal(tuPian.Code, b.IndexType);
                Assert.True(b.IsChoice);
                Assert.True(b.Point_B.X - b.Point_A.X > 0 && b.Point_B.X <= 283 && b.Point_B.Y <= 181);
            });
            Assert.Equal(0xD8, tuPian.CodeStream[1]);
        }

        [Fact]
        public void WeatherAndPlace()
        {
            var weather = client.GetWeather(new SdkModel.MoWeatherRequest { City = "上海" }).Result;
            Assert.Equal(1, weather.Status);
            // A short city name comes back as the full name with its code. Exact weather values
            // are asserted, so the weather source must give the same answer for this city on every
            // run.
            Assert.Equal("上海市", weather.City);
            Assert.Equal("310000", weather.CityCode);
            Assert.Equal("24℃", weather.Temperature);
            Assert.Equal("东风", weather.Winddirection);
            // A direction that names the wind already gets no second 风.
            Assert.Equal("西北风", client.GetWeather(new SdkModel.MoWeatherRequest { City = "330100" }).Result.Winddirection);

            var place = client.GetCityByIP(new SdkModel.MoPositionRequest { Ip = "113.108.1.20" }).Result;
            Assert.Equal(1, place.Status);
            Assert.Equal("广东省", place.Province);
            Assert.Equal("广州市", place.City);
            // The rectangle is two longitude,latitude corners joined by a semicolon.
            Assert.Equal("113.1017375,22.93212254;113.6770499,23.3809537", place.RectanglePosition);
        }

        [Fact]
        public void QrCodeDecodesBackToItsContent()
        {
            // A 40 by 40 plain red PNG serves as the logo. The loop then runs once without a logo
            // and once with it.
            var logo = new MemoryStream();
            using (var bitmap = new Bitmap(40, 40))
            {
                using (var g = Graphics.FromImage(bitmap)) g.Clear(Color.Red);
                bitmap.Save(logo, System.Drawing.Imaging.ImageFormat.Png);
            }
            foreach (var logoStream in new[] { null, logo.ToArray() })
            {
                var res = client.Create2WeiMa(new SdkModel.Mo2WeiMaRequest { Content = "http://localhost:1001/二维码?a=1", LogoStream = logoStream }).Result;
                Assert.Equal(1, res.Status);
                // The centre pixel is compared by exact ARGB, which holds only if the returned
                // image format keeps colours unchanged.
                using (var png = new Bitmap(new MemoryStream(res.Stream2WeiMa)))
                {
                    // Decoding with ZXing must give back the content exactly, including the
                    // non-ASCII path and the query.
                    Assert.Equal("http://localhost:1001/二维码?a=1", new BarcodeReader().Decode(png).Text);
                    // The logo, when given, is drawn in the centre.
                    Assert.Equal(logoStream != null, png.GetPixel(png.Width / 2, png.Height / 2).ToArgb() == Color.Red.ToArgb());
                }
            }
        }

        /// <summary>
        /// Posts a request with the seeded user's token straight to the API, past the client's own checks.
        /// </summary>
        private static JObject Post(string api, string fields)
        {
            // The password is sent as its MD5 hash. The token is the MD5 of a fixed prefix
            // followed by that hash in upper case.
            string pwd = Md5Extend.GetMd5Hash("your_password");
            string token = Md5Extend.GetMd5Hash("DEMO_USER_YOUR_TOKEN_KEY_" + pwd.ToUpper());
            // fields is inserted as raw JSON members, so the caller must quote the names and
            // values itself; the doubled braces are literal braces in the format string.
            var json = string.Format("{{\"UserName\":\"demo_user\",\"UserPwd\":\"{0}\",\"Token\":\"{1}\",{2}}}", pwd, token, fields);
            using (var http = new HttpClient())
            {
                return JObject.Parse(http.PostAsync(ApiUrl + "/" + api, new StringContent(json, Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result);
            }
        }

        [Fact]
        public void ErrorPaths()
        {
            // Raw posts return the server's own messages, and an Ip made of a single space counts
            // as empty.
            Assert.Equal("城市信息不能为空", (string)Post("GetWeather", "\"City\":\"\"")["Msg"]);
            Assert.Equal("Ip不能为空", (string)Post("GetCityByIP", "\"Ip\":\" \"")["Msg"]);
            Assert.Equal("二维码内容不能为空", (string)Post("Create2WeiMa", "\"Content\":\"\"")["Msg"]);
            // Through the client, an empty city gets the server's message, while empty QR content
            // gets a different message that comes from the client's own check.
            Assert.Equal("城市信息不能为空", client.GetWeather(new SdkModel.MoWeatherRequest()).Result.Msg);
            Assert.Equal("Content不能为空", client.Create2WeiMa(new SdkModel.Mo2WeiMaRequest()).Result.Msg);

            var unknown = client.GetWeather(new SdkModel.MoWeatherRequest { City = "火星" }).Result;
            // An unknown city and a private-range IP both fail with status 0 and the same retry
            // message.
            Assert.Equal(0, unknown.Status);
            Assert.Equal("获取信息失败，请稍后重试", unknown.Msg);
            Assert.Equal("获取信息失败，请稍后重试", client.GetCityByIP(new SdkModel.MoPositionRequest { Ip = "10.0.0.1" }).Result.Msg);

            var refused = new WeldaRexClient("demo_user", "wrong", "your_token_key", ApiUrl).GetWeather(new SdkModel.MoWeatherRequest { City = "上海" }).Result;
            // A wrong password gives status 4 and no data.
            Assert.Equal(4, refused.Status);
            Assert.Null(refused.City);
        }
    }
}
