/*
 * Screen tests that use the running site over HTTP as a visitor would. They check that pages open,
 * that login guards the admin screens and that subjects and questions can be created, edited and
 * deleted. They also fill and count the survey, read the grab queue back from Redis and solve both
 * captchas by reading their images. Browser keeps one cookie session and follows redirects, so
 * Path shows where a request finally landed. Names get a unique GUID fragment, and counts are
 * compared before and after each step rather than as fixed totals.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Stage.Com.Extend;
using StackExchange.Redis;
using Xunit;

namespace Stage.Tests
{
    /// <summary>
    /// A browser of the started site: one session (cookies), following redirects.
    /// </summary>
    public class Browser : IDisposable
    {
        public const string Site = "http://localhost:1001";
        /// <summary>
        /// A single handler with a single cookie container keeps the session cookies across calls,
        /// and HttpClientHandler follows redirects by default.
        /// </summary>
        private readonly HttpClient client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });

        public HttpResponseMessage Response { get; private set; }

        public string Get(string path)
        {
            // Response keeps the last answer, which Path and Page's error text both read.
            Response = client.GetAsync(Site + path).Result;
            return Page();
        }

        public byte[] Bytes(string path)
        {
            Response = client.GetAsync(Site + path).Result;
            Assert.Equal(HttpStatusCode.OK, Response.StatusCode);
            return Response.Content.ReadAsByteArrayAsync().Result;
        }

        /// <summary>
        /// fields alternate between a name and its value. Names may repeat, as checkbox groups
        /// need, and an odd count throws when the missing value is read.
        /// </summary>
        public string Post(string path, params string[] fields)
        {
            var form = new List<KeyValuePair<string, string>>();
            for (int i = 0; i < fields.Length; i += 2)
            {
                form.Add(new KeyValuePair<string, string>(fields[i], fields[i + 1]));
            }
            Response = client.PostAsync(Site + path, new FormUrlEncodedContent(form)).Result;
            return Page();
        }

        /// <summary>
        /// Posts the form of the page at path, with its anti-forgery token.
        /// </summary>
        public string Submit(string path, string action, params string[] fields)
        {
            // The regex expects the token field's attributes in the order name, type, value. The
            // GET also sets the anti-forgery cookie, and the shared cookie container sends it with
            // the post.
            var token = Regex.Match(Get(path), "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;
            Assert.NotEmpty(token);
            return Post(action, new[] { "__RequestVerificationToken", token }.Concat(fields).ToArray());
        }

        public JObject Json(string path, params string[] fields)
        {
            return JObject.Parse(Post(path, fields));
        }

        /// <summary>
        /// The path and query of the last request after any redirects; for example, a guarded page
        /// asked for without a session gives the login page with its returnUrl.
        /// </summary>
        public string Path { get { return Response.RequestMessage.RequestUri.PathAndQuery; } }

        private string Page()
        {
            string text = Response.Content.ReadAsStringAsync().Result;
            // A status other than OK fails with the status, the final URI and the body, so the
            // failure shows what the server answered.
            Assert.True(Response.StatusCode == HttpStatusCode.OK, Response.StatusCode + " " + Response.RequestMessage.RequestUri + "\n" + text);
            return text;
        }

        public void LogIn()
        {
            // A good login redirects to returnUrl, which lands on the subject list.
            Post("/User/Login", "userName", "admin", "userPwd", "123456", "returnUrl", "/Subject/Index");
            Assert.Equal("/Subject/Index", Path);
        }

        public void Dispose()
        {
            client.Dispose();
        }
    }

    public class ScreenTests : TestBase
    {
        [Fact]
        public void PlainScreensOpen()
        {
            using (var browser = new Browser())
            {
                var home = browser.Get("/");
                // The first home page lists 30 items and links to page 2, which lists 10.
                Assert.Equal(30, Regex.Matches(home, "<li>").Count);
                Assert.Contains("<a href='/home/index/2'>下一页</a>", home);
                Assert.Equal(10, Regex.Matches(browser.Get("/Home/Index/2"), "<li>").Count);
                foreach (var page in new[] { "Vue", "Vue_Num", "React", "H5", "ValidCode" })
                {
                    Assert.Contains("<h2>", browser.Get("/Home/" + page));
                }
                Assert.Contains("GetValidateCode05", browser.Get("/Home/ValidCode"));
            }
        }

        [Fact]
        public void LoginThenSubjectCreateEditDelete()
        {
            using (var browser = new Browser())
            {
                browser.Get("/Subject/Index");
                // Without a session, the guarded page redirects to the login form and passes the
                // requested page as returnUrl.
                Assert.Equal("/User/Login?returnUrl=/Subject/Index", browser.Path);
                Assert.Contains("账号或密码错误", browser.Post("/User/Login", "userName", "admin", "userPwd", "654321", "returnUrl", "/Subject/Index"));
                Assert.Contains("账号和密码不能为空", browser.Post("/User/Login", "userName", "admin", "userPwd", ""));
                browser.LogIn();

                string name = "科目" + Guid.NewGuid().ToString("N").Substring(0, 8);
                // After a create, the list opens at /Subject. The new row's id is read from the
                // cell just before the cell holding the unique name.
                var list = browser.Submit("/Subject/Create", "/Subject/Create", "SubName", name, "SubDes", "说明", "Status", "1");
                Assert.Equal("/Subject", browser.Path);
                var id = Regex.Match(list, "<td>(\\d+)</td>\\s*<td>" + name + "</td>").Groups[1].Value;
                Assert.NotEmpty(id);
                // Substring(2) drops the first two characters, so only the rest of the heading is
                // looked for.
                Assert.Contains("题库科目管理".Substring(2), list);
                Assert.Contains("data-url='/Subject/Index?token=", list);

                // Edit posts the id, the creation time and every field. Status 0 then shows as the
                // disabled label on the details page.
                list = browser.Submit("/Subject/Edit/" + id, "/Subject/Edit", "SubId", id, "CreateTime", "2024-02-03 04:05:06", "SubName", name + "改", "SubDes", "新说明", "Status", "0");
                Assert.Contains(name + "改", list);
                var details = browser.Get("/Subject/Details/" + id);
                Assert.Contains("新说明", details);
                Assert.Contains("禁用", details);

                // Delete needs only the anti-forgery token, and afterwards the name is gone from
                // the list.
                list = browser.Submit("/Subject/Delete/" + id, "/Subject/Delete/" + id);
                Assert.DoesNotContain(name, list);

                // After logout, the guarded page redirects to the login page again.
                browser.Get("/User/Logout");
                browser.Get("/Subject/Index");
                Assert.StartsWith("/User/Login", browser.Path);
            }
        }

        [Fact]
        public void CreateQuestion()
        {
            using (var browser = new Browser())
            {
                browser.LogIn();
                string title = "题目" + Guid.NewGuid().ToString("N").Substring(0, 8);
                // IsRequire is posted as true and then false, the pair that a checked MVC checkbox
                // and its hidden field send together. Ntype 2 is listed under the multiple-choice
                // label, and Score keeps its decimal part.
                var list = browser.Submit("/Question/Create?subId=1", "/Question/Create", "SubId", "1", "Title", title, "Ntype", "2", "Status", "1", "IsRequire", "true", "IsRequire", "false", "Score", "1.5");
                Assert.Equal("/Question?subId=1", browser.Path);
                var id = Regex.Match(list, "<td>(\\d+)</td>\\s*<td>" + title + "</td>\\s*<td>多选</td>").Groups[1].Value;
                Assert.NotEmpty(id);
                Assert.Contains("1.5", browser.Get("/Question/Details/" + id));
                Assert.Contains("回答人数", browser.Get("/Question/QuestionCharts?subId=1"));
            }
        }

        [Fact]
        public void FillTheSurveyAndCountIt()
        {
            using (var browser = new Browser())
            {
                browser.LogIn();
                // count reads one question's answer count from the chart data; Single fails if
                // that question is missing or listed twice.
                Func<int, int> count = quId => (int)JObject.Parse(browser.Get("/Question/QuestionChartsData?subId=1"))["Data"].Single(b => (int)b["quId"] == quId)["count"];
                int before1 = count(1), before2 = count(2), before3 = count(3);

                var form = browser.Get("/WenJuan/WenJuan/1");
                Assert.Contains("name=\"rd_1\" value=\"2\"", form);
                Assert.Contains("name=\"cb_2\" value=\"5\"", form);
                Assert.Contains("name=\"txt_3\"", form);
                // CreateTime is copied from the form's hidden field and posted back.
                var createTime = Regex.Match(form, "name=\"CreateTime\" value=\"([^\"]+)\"").Groups[1].Value;

                // Two cb_2 values are posted, yet question 2's count rises by only one.
                var answer = browser.Json("/WenJuan/WenJuan", "SubId", "1", "CreateTime", createTime, "rd_1", "2", "cb_2", "4", "cb_2", "5", "txt_3", "很好", "NickName", "访客");
                Assert.Equal("保存成功，谢谢您的支持！", (string)answer["Msg"]);
                Assert.Equal(before1 + 1, count(1));
                Assert.Equal(before2 + 1, count(2));
                Assert.Equal(before3 + 1, count(3));

                // An answer that is not one of the question's is not kept.
                browser.Json("/WenJuan/WenJuan", "SubId", "1", "rd_1", "99");
                Assert.Equal(before1 + 1, count(1));
                // An unknown subject gives the not-found message in an OK answer rather than an
                // error status.
                Assert.Equal("穿越了，没找到你填写的问卷", (string)browser.Json("/WenJuan/WenJuan", "SubId", "999")["Msg"]);

                // Submissions at the same time each get their own keys.
                ServicePointManager.FindServicePoint(new Uri(Browser.Site)).ConnectionLimit = 6;
                // .NET Framework allows two connections per host by default, so the limit is
                // raised to 6 to let all six posts reach the server together. This client has no
                // cookies, so it posts as six anonymous visitors.
                using (var client = new HttpClient())
                {
                    var posts = Enumerable.Range(0, 6).Select(i => client.PostAsync(Browser.Site + "/WenJuan/WenJuan",
                        new FormUrlEncodedContent(new Dictionary<string, string> { { "SubId", "1" }, { "txt_3", "同时" } })));
                    foreach (var reply in Task.WhenAll(posts).Result)
                    {
                        Assert.Equal("保存成功，谢谢您的支持！", (string)JObject.Parse(reply.Content.ReadAsStringAsync().Result)["Msg"]);
                    }
                }
            }
        }

        [Fact]
        public void ErrorPageForAMissingSurvey()
        {
            using (var browser = new Browser())
            {
                // A missing survey redirects to /error, which shows the 404 text.
                var page = browser.Get("/WenJuan/WenJuan/999");
                Assert.Equal("/error", browser.Path);
                Assert.Contains("出错了 404", page);
                Assert.Contains("找不到路了", page);
                // A relative redirectUrl becomes a full link on this site, while a redirectUrl
                // pointing to another host is not echoed.
                Assert.Contains("<a href=\"http://localhost:1001/Subject/Index\">", browser.Get("/Error?redirectUrl=/Subject/Index"));
                Assert.DoesNotContain("other.localhost", browser.Get("/Error?redirectUrl=http://other.localhost/Subject/Index"));
            }
        }

        [Fact]
        public void FactoryPages()
        {
            using (var browser = new Browser())
            {
                var page = browser.Get("/Home/FatoryPattern");
                // The page text is matched exactly, line breaks included.
                Assert.Contains("家长小明1：老师你好\n老师小明2：你好，家长\n", page);
                Assert.Contains("校长小明0：我是校长!", page);
                Assert.Contains("校花小明6：我是校花!", browser.Get("/Home/FatoryPatternTest"));
            }
        }

        /// <summary>
        /// A grab posted from another loopback address, as another visitor; gives the result's message.
        /// </summary>
        private static string GrabFrom(string address, long shopId)
        {
            // Binding the local end to another loopback address makes the server see a different
            // client address, that is, another visitor; port 0 takes any free port.
            using (var tcp = new TcpClient(new IPEndPoint(IPAddress.Parse(address), 0)))
            {
                tcp.Connect(IPAddress.Loopback, 1001);
                var body = "ShopId=" + shopId;
                // HTTP/1.0 makes the server close the connection after it answers, so ReadToEnd
                // returns. Content-Length is the character count, which equals the byte count for
                // this ASCII body.
                var request = Encoding.ASCII.GetBytes("POST /Home/QiangYiFu HTTP/1.0\r\nHost: localhost:1001\r\nContent-Type: application/x-www-form-urlencoded\r\nContent-Length: " + body.Length + "\r\n\r\n" + body);
                var stream = tcp.GetStream();
                stream.Write(request, 0, request.Length);
                var answer = new StreamReader(stream).ReadToEnd();
                // No redirect is followed: the result message is taken from the msg parameter of
                // the Location header and URL-decoded.
                return System.Web.HttpUtility.UrlDecode(Regex.Match(answer, "Location: \\S*msg=(\\S+)").Groups[1].Value);
            }
        }

        [Fact]
        public void AddAnItemAndGrabIt()
        {
            using (var browser = new Browser())
            {
                string name = "衣服" + Guid.NewGuid().ToString("N").Substring(0, 8);
                // The item is added with Total 3. Its id is read from the row of the shops list
                // that holds the unique name.
                var shops = browser.Submit("/Home/AddShopping", "/Home/AddShopping", "Name", name, "Total", "3", "Des", "红色");
                Assert.Equal("/Home/Shops", browser.Path);
                long shopId = long.Parse(Regex.Match(shops, "<td>(\\d+)</td><td>" + name + "</td>").Groups[1].Value);

                var item = browser.Get("/Home/QiangYiFu?quId=" + shopId);
                Assert.Contains(name, item);
                Assert.DoesNotContain("你已在排队", item);

                // The first grab from this session reports one person in the queue. A second grab
                // from the same address gets the already-queuing message, and the item page then
                // says so.
                Assert.Contains("当前面有：1人抢单", browser.Post("/Home/QiangYiFu", "ShopId", shopId.ToString()));
                Assert.Contains("正在排队中，请稍后", browser.Post("/Home/QiangYiFu", "ShopId", shopId.ToString()));
                Assert.Contains("你已在排队", browser.Get("/Home/QiangYiFu?quId=" + shopId));
                // A grab from another address reports two people in the queue.
                Assert.Equal("当前面有：2人抢单，排队中请稍后...", GrabFrom("127.0.0.2", shopId));
                // Shop id 1 is expected to have no item, so grabbing it gives the item-gone
                // message.
                Assert.Contains("该商品已不存在", browser.Post("/Home/QiangYiFu", "ShopId", "1"));
                // Grabs posted at the same time from one address queue it once.
                Task.WaitAll(Enumerable.Range(0, 6).Select(i => Task.Run(() => GrabFrom("127.0.0.3", shopId))).ToArray());

                // The queue is read straight from Redis. The list named List_ plus the shop id
                // holds one JSON entry per address, in arrival order, with UserId set to the
                // client address. The six simultaneous grabs from the third address add only one
                // entry.
                using (var redis = ConnectionMultiplexer.Connect("localhost:6379"))
                {
                    var queue = redis.GetDatabase().ListRange("List_" + shopId).Select(b => JObject.Parse(b)).ToList();
                    Assert.Equal(new[] { "127.0.0.1", "127.0.0.2", "127.0.0.3" }, queue.Select(b => (string)b["UserId"]));
                    Assert.All(queue, b => Assert.Equal(shopId, (long)b["ShopId"]));
                }
            }
        }

        /// <summary>
        /// Reads the simple captcha's code back from its picture: each character is matched against
        /// the candidates drawn as ValidateCode draws them (DarkBlue on white; the lines are light).
        /// </summary>
        private static string ReadCode(byte[] jpeg, int length)
        {
            const string chars = "23456789ABCDEFGHJKLMNPQRSTUVWXYZ";
            using (var image = new Bitmap(new MemoryStream(jpeg)))
            using (var font = new Font(FontFamily.GenericSansSerif, 18, FontStyle.Bold, GraphicsUnit.Pixel))
            {
                // Each character gets an equal share of the width. For a 120-pixel-wide image with
                // 4 characters, step is 30: slot 1 covers x 30 to 59, and its candidates are drawn
                // from x 37.5.
                float step = (float)image.Width / length;
                var code = new StringBuilder();
                for (int i = 0; i < length; i++)
                {
                    var best = chars.Select(c => new
                    {
                        c,
                        score = Enumerable.Range(-2, 5).Min(dy =>
                        {
                            // Each candidate is drawn at five vertical offsets, from -2 to 2,
                            // around the vertically centred 18-pixel line, and its best offset is
                            // the one that counts.
                            using (var candidate = new Bitmap(image.Width, image.Height))
                            using (var g = Graphics.FromImage(candidate))
                            {
                                g.Clear(Color.White);
                                g.DrawString(c.ToString(), font, Brushes.DarkBlue, step * i + step / 4, (image.Height - 18) / 2 + dy);
                                int diff = 0;
                                // Pixels are compared only inside the slot, and only as dark or
                                // light against a brightness of 0.4, so the light noise lines
                                // count as background; diff counts the pixels that disagree.
                                for (int x = (int)(step * i); x < (int)(step * (i + 1)); x++)
                                    for (int y = 0; y < image.Height; y++)
                                        if ((candidate.GetPixel(x, y).GetBrightness() < 0.4) != (image.GetPixel(x, y).GetBrightness() < 0.4)) diff++;
                                return diff;
                            }
                        })
                    }).OrderBy(b => b.score).First();
                    // The candidate with the fewest differing pixels wins the slot, and on a tie
                    // OrderBy keeps alphabet order.
                    code.Append(best.c);
                }
                return code.ToString();
            }
        }

        [Fact]
        public void SimpleCaptchaWrongThenRight()
        {
            using (var browser = new Browser())
            {
                Assert.Equal("验证码不能为空", (string)browser.Json("/Home/UserLogin", "code", "")["Msg"]);
                // The image is fetched first so that the session holds a code. 0000 can never
                // match, because 0 is not in the alphabet.
                browser.Bytes("/Home/GetValidateCode");
                Assert.Equal("验证码错误", (string)browser.Json("/Home/UserLogin", "code", "0000")["Msg"]);
                var code = ReadCode(browser.Bytes("/Home/GetValidateCode"), 4);
                var right = browser.Json("/Home/UserLogin", "code", code);
                Assert.Equal("验证码验证成功", (string)right["Msg"]);
                Assert.True((bool)right["IsOk"]);
                // The code is used up.
                Assert.Equal("验证码错误", (string)browser.Json("/Home/UserLogin", "code", code)["Msg"]);
            }
        }

        /// <summary>
        /// The centres of the tiles of the picture captcha that show a picture of the category: the
        /// pictures are plain colours, so a tile's centre colour tells its picture.
        /// </summary>
        private static List<Point> ChosenCentres(byte[] jpeg, string category)
        {
            var dir = Path.Combine(ValidateCode.ImgCodePath, category);
            var colours = Directory.GetFiles(dir, "*.png").Select(file => { using (var png = new Bitmap(file)) return png.GetPixel(0, 0); }).ToList();
            // Every picture of every category, each with its top-left colour and its directory.
            var all = Directory.GetDirectories(ValidateCode.ImgCodePath).SelectMany(d => Directory.GetFiles(d, "*.png"))
                .Select(file => { using (var png = new Bitmap(file)) return new { dir = Path.GetDirectoryName(file), colour = png.GetPixel(0, 0) }; }).ToList();
            using (var image = new Bitmap(new MemoryStream(jpeg)))
            {
                var centres = new List<Point>();
                // The tiles are read as a 2 by 4 grid of 70 by 90 cells, which covers 280 by 180
                // of the 283 by 181 image. The centres run from (35,45) to (245,135).
                for (int row = 0; row < 2; row++)
                    for (int col = 0; col < 4; col++)
                    {
                        var centre = new Point(col * 70 + 35, row * 90 + 45);
                        var seen = image.GetPixel(centre.X, centre.Y);
                        // JPEG compression shifts colours, so the picture with the nearest colour,
                        // by summed RGB difference, is taken instead of an exact match.
                        var nearest = all.OrderBy(b => Math.Abs(b.colour.R - seen.R) + Math.Abs(b.colour.G - seen.G) + Math.Abs(b.colour.B - seen.B)).First();
                        // A tile counts when that picture lies in the asked category's directory.
                        if (nearest.dir == dir) centres.Add(centre);
                    }
                return centres;
            }
        }

        [Fact]
        public void PictureCaptchaAnsweredWithTheChosenTiles()
        {
            using (var browser = new Browser())
            {
                var choice = browser.Json("/Home/GetChoiceCode");
                Assert.True((bool)choice["IsOk"]);
                // Data holds the category to pick, and the image for that category is requested
                // with the category escaped into the query.
                string category = (string)choice["Data"];
                var centres = ChosenCentres(browser.Bytes("/Home/GetValidateCode06?code=" + Uri.EscapeDataString(category)), category);
                Assert.NotEmpty(centres);
                // The answer is the chosen centres written as x:y and joined by |.
                var answer = browser.Json("/Home/UserLogin01", "code", string.Join("|", centres.Select(b => b.X + ":" + b.Y)));
                Assert.Equal("图片验证码 - 验证成功", (string)answer["Msg"]);
                // Once a code has been answered, it is spent, and any further answer gets the
                // expired message.
                Assert.Equal("验证码失效", (string)browser.Json("/Home/UserLogin01", "code", "1:1")["Msg"]);

                centres = ChosenCentres(browser.Bytes("/Home/GetValidateCode06?code=" + Uri.EscapeDataString(category)), category);
                // All eight grid centres; for example, i = 5 gives column 1 and row 1, which is
                // (105,135). Any centre that is not chosen makes the answer wrong.
                var all = Enumerable.Range(0, 8).Select(i => new Point(i % 4 * 70 + 35, i / 4 * 90 + 45));
                var wrong = all.First(b => !centres.Contains(b));
                Assert.Equal("验证码错误", (string)browser.Json("/Home/UserLogin01", "code", wrong.X + ":" + wrong.Y)["Msg"]);
            }
        }
    }
}
