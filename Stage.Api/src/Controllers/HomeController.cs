/*
 * Serves a paged blog list fetched from a local HTTP API, a clothes-grab queue kept in the cache
 * object, several view-only demo pages, a factory and singleton demo, and image captchas checked
 * through session state. Goods are added under the "Shopping" hash and listed by Shops; the grab
 * post records each visitor by address in a per-item hash and pushes them onto a per-item list,
 * then redirects to QiangResult with a URL-encoded message. Each captcha image puts its answer in
 * session, and the matching login action removes that session entry before comparing, so an image
 * can be checked only once.
 */
using Stage.Com.Extend;
using MoImgCode = Stage.Com.Extend.MoImgCode;
using static Stage.Com.Extend.StageModel;
using Stage.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using Newtonsoft.Json;
using System.Web.UI;
using PagerExtend;

namespace Stage.Api.Controllers
{
    public class HomeController : Controller
    {
        /// <summary>
        /// Keys used in this cache: the "Shopping" hash holds every item as JSON keyed by its
        /// ShopId string, and for each item a hash and a list are both named by that ShopId string;
        /// the hash maps visitor address to a MoMyShopping record and the list is the queue.
        /// </summary>
        private RedisCache cache = new RedisCache();
        private readonly string ShoppingHashId = "Shopping";
        /// <summary>
        /// Held while a grab checks and records its visitor, so that two posts from one address
        /// cannot both pass the check.
        /// </summary>
        private static readonly object GrabLock = new object();

        /// <summary>
        /// 首页
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task<ActionResult> Index(int id = 1)
        {
            // This placeholder is replaced by the GetAsync result below.
            HttpResponseMessage response = new HttpResponseMessage();
            using (var client = new HttpClient())
            {
                // The whole list is fetched in one call and paged in memory below; the query
                // string is passed as-is.
                response = await client.GetAsync("http://localhost:1001/api/values?task=6");
            }
            List<MoBlog> list = await response.Content.ReadAsAsync<List<MoBlog>>();
            // Total is the full count before slicing. For example, id 3 with PageSize 30 skips 60
            // and takes items 61 to 90; a page past the end gives an empty list, and id 0 or less
            // gives a negative Skip, which LINQ treats as skipping nothing, so the first 30 are
            // shown.
            var pagerOption = new HtmlHelperExtensions.MoPagerOption()
            {
                CurrentPage = id,
                PageSize = 30,
                Total = list.Count,
                RouteUrl = "/home/index"
            };
            ViewBag.PagerOption = pagerOption;
            list = list
               .Skip((pagerOption.CurrentPage - 1) * pagerOption.PageSize)
               .Take(pagerOption.PageSize)
               .ToList();

            return View(list);
        }

        #region 抢衣服
        /// <summary>
        /// 参与抢衣服
        /// </summary>
        /// <returns></returns>
        public ActionResult Shops()
        {
            // The view gets the caller's address so it can show which entries belong to this
            // visitor.
            ViewBag.MyIp = Request.UserHostAddress;
            var list = new List<MoShopping>();
            // Reads every value of the item hash; blank values are skipped and an empty hash gives
            // an empty list.
            var listShoppingStr = cache.GetHashValues(ShoppingHashId);
            if (!listShoppingStr.Count.Equals(0))
            {
                foreach (var item in listShoppingStr)
                {
                    if (string.IsNullOrWhiteSpace(item)) continue;
                    var shopping = JsonConvert.DeserializeObject<MoShopping>(item);
                    list.Add(shopping);
                }
            }
            return View(list);
        }

        /// <summary>
        /// 添加商品
        /// </summary>
        /// <returns></returns>
        public ActionResult AddShopping()
        {
            // Shows the empty add-item form; the post overload below stores it.
            return View();
        }
        /// <summary>
        /// 添加商品
        /// </summary>
        /// <returns></returns>
        [HttpPost, ValidateAntiForgeryToken]
        public ActionResult AddShopping(MoShopping shopping)
        {
            // Only a valid model is stored; otherwise the form is shown again with the entered
            // values.
            if (ModelState.IsValid)
            {
                //MMddHHmmssfff
                shopping.ShopId = Convert.ToInt64(DateTime.Now.ToString("MMddHHmmssfff"));
                // The id is built from month, day, hour, minute, second and millisecond:
                // 14:07:09.123 on March 5 gives "0305140709123", which converts to 305140709123.
                // The item is written under that id with 60 * 24, the same 1440 later used for
                // visitor records.
                cache.SetHashCache<MoShopping>(ShoppingHashId, shopping.ShopId.ToString(), shopping, 60 * 24);
                return RedirectToAction("Shops");
            }
            return View(shopping);
        }

        /// <summary>
        /// 抢衣服
        /// </summary>
        /// <returns></returns>
        public ActionResult QiangYiFu(long? quId)
        {
            // A missing id, an unknown item or a ShopId of zero or less all go back to the list.
            if (!quId.HasValue)
            {
                return RedirectToAction("Shops");
            }
            var shop = cache.GetHashValue<MoShopping>(ShoppingHashId, quId.ToString());
            if (shop == null || shop.ShopId <= 0)
            {
                return RedirectToAction("Shops");
            }

            string myIp = Request.UserHostAddress;
            ViewBag.MyIp = myIp;
            // Null until this address has queued for the item; the view uses it to tell the
            // visitor they are already waiting.
            ViewBag.MyShopping = cache.GetHashValue<MoMyShopping>(shop.ShopId.ToString(), myIp);
            return View(shop);
        }

        /// <summary>
        /// 抢衣服
        /// </summary>
        /// <param name="shopping"></param>
        /// <returns></returns>
        [HttpPost]
        public async Task<ActionResult> QiangYiFu(MoShopping shopping)
        {
            // Default failure text, kept when the post fails in any way not given its own message
            // below.
            string msg = "抢单失败，请稍后重试";
            // Returned as-is by the early return at 140; a return value is fixed before finally
            // runs, so the reassignment in finally does not change it.
            RedirectResult model = new RedirectResult(string.Format("/home/QiangResult?msg={0}", msg));
            try
            {
                if (shopping == null || shopping.ShopId <= 0)
                {
                    return model;
                }
                var shopId = shopping.ShopId.ToString();
                // The item is read again from the cache; only ShopId is taken from the posted
                // model.
                var shop = cache.GetHashValue<MoShopping>(ShoppingHashId, shopId);
                if (shop == null || shop.ShopId <= 0)
                {
                    msg = "该商品已不存在";
                    return new RedirectResult(string.Format("/home/QiangResult?msg={0}", HttpUtility.UrlEncode(msg)));
                }
                string myIp = Request.UserHostAddress;
                // Check and record happen inside one static lock so two posts from the same
                // address in this process cannot both see no record; the lock does not reach other
                // processes sharing the cache.
                lock (GrabLock)
                {
                    // A record for this address means it is already queued, so it is told to wait
                    // and nothing is added.
                    var myShop = cache.GetHashValue<MoMyShopping>(shopId, myIp);
                    if (myShop != null)
                    {
                        msg = "正在排队中，请稍后";
                        return new RedirectResult(string.Format("/home/QiangResult?msg={0}", HttpUtility.UrlEncode(msg)));
                    }
                    myShop = new MoMyShopping()
                    {
                        ShopId = shop.ShopId,
                        UserId = myIp
                    };
                    // The visitor is recorded in the hash only after the push onto the queue
                    // succeeds, so a failed push leaves no record, the default message stays and
                    // the visitor may post again.
                    if (cache.SetQueueOnList(shopId, Newtonsoft.Json.JsonConvert.SerializeObject(myShop)))
                    {
                        cache.SetHashCache<MoMyShopping>(shopId, myIp, myShop, 1440);
                        // The message depends on the list length read right after the push: 3
                        // gives "当前面有：3人抢单，排队中请稍后...", while 0 or less gives the plain waiting
                        // text.
                        var count = cache.GetListCount(shopId);
                        msg = count <= 0 ? "排队中，请稍后..." : string.Format("当前面有：{0}人抢单，排队中请稍后...", count);
                    }
                }
            }
            catch (Exception)
            {

            }
            finally
            {
                // Builds the redirect used by the final return, so a swallowed exception still
                // redirects with msg as it stood when the exception was thrown.
                model = new RedirectResult(string.Format("/home/QiangResult?msg={0}", HttpUtility.UrlEncode(msg)));
            }
            return model;
        }
        /// <summary>
        /// 抢衣服结果页面
        /// </summary>
        /// <returns></returns>
        public ActionResult QiangResult()
        {
            // Request.Params includes the query string, where every grab redirect puts msg.
            string msg = HttpUtility.UrlDecode(Request.Params["msg"]);
            ViewBag.Msg = msg;
            return View();
        }
        #endregion


        #region 设计模式 

        #region vue
        /// <summary>
        /// vue一些骚操作
        /// </summary>
        /// <returns></returns>
        public ActionResult Vue()
        {
            // Returns its view with no model or ViewBag data, as Vue_Num, React, ValidCode and H5
            // below also do.
            return View();
        }

        public ActionResult Vue_Num()
        {
            return View();
        }
        #endregion

        #region react
        /// <summary>
        ///  react一些骚操作
        /// </summary>
        /// <returns></returns>
        public ActionResult React()
        {
            return View();
        }
        #endregion

        #region 模拟登录时的验证码
        /// <summary>
        /// 模拟登录时的验证码
        /// </summary>
        /// <returns></returns>
        public ActionResult ValidCode()
        {
            return View();
        }
        #endregion

        #region H5一些骚操作
        public ActionResult H5()
        {
            return View();
        }
        #endregion

        #region 工厂模式
        /// <summary>
        /// 简单工厂模式
        /// </summary>
        /// <returns></returns>
        public ActionResult FatoryPattern()
        {
            // Builds two logs for the view: first from objects the factory makes for several
            // kinds, then from the singleton and the factory's 校长 and 校花 kinds.
            StringBuilder sb = new StringBuilder(string.Empty);
            Stage.Api.FactoryPattern.SimpleFactory.MoSimpleFactory factory = new Stage.Api.FactoryPattern.SimpleFactory.MoSimpleFactory();
            var jiazhangClass = factory.GetPeople(Stage.Api.FactoryPattern.SimpleFactory.EmPeople.家长);
            jiazhangClass.Name = "小明1";
            sb.AppendFormat("{0}", jiazhangClass.Say("老师你好"));

            var laoshiClass = factory.GetPeople(Stage.Api.FactoryPattern.SimpleFactory.EmPeople.老师);
            laoshiClass.Name = "小明2";
            sb.AppendFormat("{0}", laoshiClass.Say("你好，家长"));

            var stuClass = factory.GetPeople(Stage.Api.FactoryPattern.SimpleFactory.EmPeople.学生);
            stuClass.Name = "小明3";
            sb.AppendFormat("{0}", stuClass.Say($"我是{stuClass.Name}，老师您好。"));

            var stuClass2 = factory.GetPeople(Stage.Api.FactoryPattern.SimpleFactory.EmPeople.学生);
            stuClass2.Name = "小明4";
            sb.AppendFormat("{0}", stuClass2.Say("我是学生"));

            var stuClass3 = factory.GetPeople(Stage.Api.FactoryPattern.SimpleFactory.EmPeople.学生);
            // No Name is set on this third 学生 before Say, so the output shows whatever Name the
            // factory's instance carries.
            sb.AppendFormat("{0}", stuClass3.Say("我是学生"));

            ViewBag.SimpleFactoryLog = sb;

            sb = new StringBuilder(string.Empty);
            // Gets the instance from Singleton<MoHeadeMaster>.Current and sets its Name to 小明0;
            // the factory's 校长 below is used without setting a Name, so its output shows which
            // Name that instance carries.
            var headMasterClass = FactoryPattern.ServiceCollection.Singleton<Stage.Api.FactoryPattern.SimpleFactory.MoHeadeMaster>.Current;
            headMasterClass.Name = "小明0";
            sb.AppendFormat("{0}", headMasterClass.Say("我是校长。"));

            var headMasterClass2 = factory.GetPeople(Stage.Api.FactoryPattern.SimpleFactory.EmPeople.校长);
            sb.AppendFormat("{0}", headMasterClass2.Say("我是校长!"));

            var teacherClass = factory.GetPeople(Stage.Api.FactoryPattern.SimpleFactory.EmPeople.校花);
            teacherClass.Name = "小明6";
            sb.AppendFormat("{0}", teacherClass.Say("我是校花。"));

            // Like headMasterClass2, the second 校花 is used without setting a Name, so its output
            // shows whether it carries 小明6.
            var teacherClass2 = factory.GetPeople(Stage.Api.FactoryPattern.SimpleFactory.EmPeople.校花);
            sb.AppendFormat("{0}", teacherClass2.Say("我是校花!"));
            ViewBag.SingltonLog = sb;

            return View();
        }

        public ActionResult FatoryPatternTest()
        {
            // Uses a new factory and sets no Names, so its log shows what Name the 校长 and 校花
            // instances carry when this request sets none.
            StringBuilder sb = new StringBuilder(string.Empty);
            Stage.Api.FactoryPattern.SimpleFactory.MoSimpleFactory factory = new Stage.Api.FactoryPattern.SimpleFactory.MoSimpleFactory();
            var headMasterClass2 = factory.GetPeople(Stage.Api.FactoryPattern.SimpleFactory.EmPeople.校长);
            sb.AppendFormat("{0}", headMasterClass2.Say("我是校长!"));

            var teacherClass2 = factory.GetPeople(Stage.Api.FactoryPattern.SimpleFactory.EmPeople.校花);
            sb.AppendFormat("{0}", teacherClass2.Say("我是校花!"));
            ViewBag.SingltonLog = sb;

            return View();
        }
        #endregion
        #endregion

        #region 验证码

        //简单验证码
        //模拟登录验证码
        //滑动拼图验证码
        //滑动拼接图片验证码

        #region 简单验证码
        /// <summary>
        /// 用户登录
        /// </summary>
        /// <returns></returns>
        public JsonResult UserLogin(string code)
        {
            // A blank code is rejected before session is touched.
            MoData model = new MoData();
            if (string.IsNullOrWhiteSpace(code))
            {
                model.Msg = "验证码不能为空";
                return Json(model);
            }
            var sessionCode = Session["code"];
            // The stored code is removed before comparing, so a wrong guess also spends the image
            // and a new one must be fetched; the comparison is an exact, case-sensitive string
            // match.
            Session.Remove("code");
            if (sessionCode == null || !sessionCode.Equals(code))
            {
                model.Msg = "验证码错误";
                return Json(model);
            }
            model.IsOk = true;
            model.Msg = "验证码验证成功";
            return Json(model);
        }

        /// <summary>
        /// 获取验证码 --- 简单
        /// </summary>
        /// <returns></returns>
        public FileResult GetValidateCode()
        {
            string code = string.Empty;
            // Fills code through the ref argument and returns the image bytes; the other arguments
            // are passed as-is.
            var bytes = ValidateCode.GetValidateCodeStream(ref code, "", 4, 18, 120, 30);
            var codeKey = "code";
            //先移除Session
            if (Session[codeKey] != null)
            {
                Session.Remove(codeKey);
            }
            // Replaces any earlier code, so only the most recently fetched image can pass
            // UserLogin.
            Session[codeKey] = code;
            return File(bytes, "image/jpeg");
        }
        #endregion

        #region 模拟登录验证码
        /// <summary>
        /// 获取验证码 --- 验证码中个数字必须相同  1|2|3|4
        /// </summary>
        /// <returns></returns>
        public FileResult GetValidateCode01()
        {
            string code = string.Empty;
            // GetValidateCode01 to 05 differ only in the string argument; each discards the
            // generated code and keeps nothing in session.
            var bytes = ValidateCode.GetValidateCodeStream(ref code, "1|2|3|4", 4, 18, 120, 30);
            return File(bytes, "image/jpeg");
        }

        /// <summary>
        /// 获取验证码 --- 验证码中个数字必须相同  4|3|2|1
        /// </summary>
        /// <returns></returns>
        public FileResult GetValidateCode02()
        {
            string code = string.Empty;
            var bytes = ValidateCode.GetValidateCodeStream(ref code, "4|3|2|1", 4, 18, 120, 30);
            return File(bytes, "image/jpeg");
        }

        /// <summary>
        /// 获取验证码 --- 验证码中个数字必须相同  2|2|2|2
        /// </summary>
        /// <returns></returns>
        public FileResult GetValidateCode03()
        {
            string code = string.Empty;
            var bytes = ValidateCode.GetValidateCodeStream(ref code, "2|2|2|2", 4, 18, 120, 30);
            return File(bytes, "image/jpeg");
        }

        /// <summary>
        /// 获取验证码 --- 验证码中个数字必须相同  4|4|4|4
        /// </summary>
        /// <returns></returns>
        public FileResult GetValidateCode04()
        {
            string code = string.Empty;
            var bytes = ValidateCode.GetValidateCodeStream(ref code, "4|4|4|4", 4, 18, 120, 30);
            return File(bytes, "image/jpeg");
        }

        /// <summary>
        /// 获取验证码 --- 验证码中个数字必须相同  1|1|1|1
        /// </summary>
        /// <returns></returns>
        public FileResult GetValidateCode05()
        {
            string code = string.Empty;
            var bytes = ValidateCode.GetValidateCodeStream(ref code, "1|1|1|1", 4, 18, 120, 30);
            return File(bytes, "image/jpeg");
        }

        /// <summary>
        /// 获取初始化的验证码 - 将随机的值给页面
        /// </summary>
        /// <returns></returns>
        public JsonResult GetChoiceCode()
        {
            MoData model = new MoData();
            //生成验证码，注意必须要页面上没有这个验证码才行
            var codeImg = ValidateCode.GetInitImgCode();
            // A blank Index is answered with a request to refresh rather than an empty value.
            if (string.IsNullOrWhiteSpace(codeImg.Index))
            {
                model.Msg = "请刷新页面获取验证码";
                return Json(model);
            }
            model.Data = codeImg.IndexType;
            model.IsOk = true;
            return Json(model);
        }
        #endregion

        #region 滑动拼图验证
        /// <summary>
        /// 获取验证码 --- 滑动拼接图片验证码
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public FileResult GetValidateCode06(string code = "雏田")
        {
            List<MoImgCode> codeList = new List<MoImgCode>();
            // Fills codeList with the image's regions; the size and count arguments are passed
            // as-is.
            var bytes = ValidateCode.CreateImgValidateStream(code, ref codeList, 283, 181, 8);
            // Only regions marked IsChoice are kept, as these are the ones the user must click.
            var curCodeList = codeList.Where(b => b.IsChoice).ToList();
            var codeKey = "imgCode";
            //先移除Session
            if (Session[codeKey] != null)
            {
                Session.Remove(codeKey);
            }
            // Overwrites any earlier region list, so only the latest image counts for UserLogin01.
            Session.Add(codeKey, JsonConvert.SerializeObject(curCodeList));
            return File(bytes, "image/jpeg");
        }
        /// <summary>
        /// 用户登录
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public JsonResult UserLogin01(string code)
        {
            MoData model = new MoData();
            if (string.IsNullOrWhiteSpace(code))
            {
                model.Msg = "验证码不能为空";
                return Json(model);
            }
            var sessionCode = Session["imgCode"];
            // Removed before checking, so each image allows a single attempt, right or wrong.
            Session.Remove("imgCode");
            if (sessionCode == null)
            {
                model.Msg = "验证码失效";
                return Json(model);
            }
            var sessionCodeList = JsonConvert.DeserializeObject<List<MoImgCode>>(sessionCode.ToString());
            if (sessionCodeList.Count <= 0)
            {
                model.Msg = "验证码失效！";
                return Json(model);
            }
            // Input is "x:y" pairs joined by "|". With regions A (10,10)-(50,50) and B
            // (60,10)-(100,50), "20:30|70:25" hits A then B and passes, while "20:30" alone fails
            // at the completeness check.
            foreach (var item in code.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var xyArray = item.Split(new char[] { ':' });
                if (xyArray.Length != 2)
                {
                    model.Msg = "验证码错误。";
                    break;
                }
                // A value that is not an integer makes Convert.ToInt32 throw.
                var x = Convert.ToInt32(xyArray[0]);
                var y = Convert.ToInt32(xyArray[1]);
                // Inequalities are strict, so a point on a region's edge misses; if two chosen
                // regions both contain the point, SingleOrDefault throws.
                var imgCode = sessionCodeList.Where(b => b.IsChoice)
                    .Where(b => b.Point_A.X < x && b.Point_A.Y < y && b.Point_B.X > x && b.Point_B.Y > y)
                    .SingleOrDefault();
                if (imgCode == null)
                {
                    model.Msg = "验证码错误";
                    break;
                }
                // Clearing IsChoice stops a region counting twice: clicking A twice finds nothing
                // the second time and fails.
                imgCode.IsChoice = false;
            }
            // Any error set in the loop is returned before completeness is checked.
            if (!string.IsNullOrWhiteSpace(model.Msg))
            {
                return Json(model);
            }
            // A region still marked IsChoice means not every required region was clicked.
            if (sessionCodeList.Any(b => b.IsChoice))
            {
                model.Msg = "验证码输入不完整，请重试";
                return Json(model);
            }
            model.IsOk = true;
            model.Msg = "图片验证码 - 验证成功";
            return Json(model);
        }
        #endregion

        #endregion

        /// <summary>
        /// One visitor's place for one item, stored both in the per-item hash and on the queue;
        /// UserId holds the visitor's address.
        /// </summary>
        public class MoMyShopping
        {
            public long ShopId { get; set; }
            public string UserId { get; set; }
        }

        /// <summary>
        /// An item offered in the grab; AddShopping overwrites ShopId with its time-based id.
        /// </summary>
        public class MoShopping
        {
            public long ShopId { get; set; }
            public string Name { get; set; }
            public int Total { get; set; }
            public string Des { get; set; }
        }
    }
}
