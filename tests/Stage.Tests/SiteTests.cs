/*
 * Runs the site's own code in-process against a SQLite database that is built from Stage.sql once
 * a run. TestBase points DataDirectory and the System.Web application path at the output folder
 * and registers the SQLite EF configuration. TestDb.Ensure then creates the database, and
 * TestDb.Request installs the HttpContext.Current that the menu, log, paging and permission code
 * read. The tests cover the menu tree and its HTML, action permissions, logging, paging, the
 * question schema, API-user validation with call counting, and the site's start-up, dependency
 * injection and values API.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using System.Web.Http.Controllers;
using Stage.Api;
using Stage.Api.Controllers;
using Stage.Api.Extend;
using Stage.Api.Models;
using Stage.Com.Extend;
using Stage.Model;
using Xunit;

namespace Stage.Tests
{
    /// <summary>
    /// Every test class derives from it, so that this runs before any test: the output folder is
    /// set up as the site's folder. Under Mono, System.Web reads the settings of the process from
    /// Web.config of the application folder (App.config, copied as Web.config) once it is loaded.
    /// </summary>
    public abstract class TestBase
    {
        static TestBase()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            AppDomain.CurrentDomain.SetData("DataDirectory", dir);
            AppDomain.CurrentDomain.SetData(".appPath", dir);
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            // EF must get this configuration before it first uses a context. A static constructor
            // on the common base runs before any test class is built.
            DbConfiguration.SetConfiguration(new SQLiteConfiguration());
        }
    }

    /// <summary>
    /// The tests' own database: made once a run from the site's schema file, in the output folder.
    /// </summary>
    public static class TestDb
    {
        private static readonly object sync = new object();
        private static bool made;

        public static void Ensure()
        {
            // Test classes may run in parallel, so the lock stops two of them from building the
            // file at once. After the first build, made sends later calls straight back.
            lock (sync)
            {
                if (made) return;
                string dir = AppDomain.CurrentDomain.BaseDirectory;
                // Deleting first discards a file from an earlier run, so the rows the assertions
                // count come from the script alone.
                File.Delete(Path.Combine(dir, "stage.db"));
                using (var connection = new SQLiteConnection("data source=" + Path.Combine(dir, "stage.db")))
                using (var command = new SQLiteCommand(File.ReadAllText(Path.Combine(dir, "Stage.sql")), connection))
                {
                    connection.Open();
                    command.ExecuteNonQuery();
                }
                made = true;
            }
        }

        public static HttpContext Request(string url, string query = "")
        {
            // The code under test reads the request from HttpContext.Current, so the context is
            // set there as well as returned.
            return HttpContext.Current = new HttpContext(new HttpRequest("", url, query), new HttpResponse(new StringWriter()));
        }
    }

    public class StageClassTests : TestBase, IDisposable
    {
        public StageClassTests()
        {
            TestDb.Ensure();
            // Menus are cached under this key. Removing it makes each test read them from the
            // database rather than from an earlier test's copy.
            CacheRepository.Current().Remove(StageClass.KeyMenuAll);
        }

        public void Dispose()
        {
            // Clears the request so that a later test does not inherit it. RolesAndLog expects
            // none at its start.
            HttpContext.Current = null;
        }

        [Fact]
        public void MenuTreeAndEnabledFilter()
        {
            var all = StageClass.GetAllMenus();
            // The seed has one root menu with three children. Passing true keeps only the first
            // two, and GetMenuById finds id 3 among the children.
            Assert.Equal("问卷管理", Assert.Single(all).Name);
            Assert.Equal(new[] { "科目管理", "题目管理", "问卷统计" }, all[0].ListMenu.Select(b => b.Name));
            Assert.Equal(new[] { "科目管理", "题目管理" }, StageClass.GetAllMenus(true)[0].ListMenu.Select(b => b.Name));
            Assert.Equal("题目管理", StageClass.GetMenuById(all, 3).Name);
        }

        [Fact]
        public void MenuHtmlShowsTheUsersEnabledMenus()
        {
            TestDb.Request("http://localhost/Subject/Index").Request.Cookies.Add(new HttpCookie("Sid", "s1"));
            // The user holds only menu 2, so the HTML shows it under its root but leaves out menu
            // 3. Its link carries the Sid cookie value as the token parameter.
            var html = StageClass.GetMenuHtml(new List<StageModel.MoMenu> { new StageModel.MoMenu { Id = 2 } });
            Assert.Contains("问卷管理", html);
            Assert.Contains("data-url='/Subject/Index?token=s1'", html);
            Assert.Contains("data-des='问卷和题库科目'", html);
            Assert.DoesNotContain("题目管理", html);

            // A user whose only menu is id 4 gets no list items. An empty list gives an empty
            // string.
            var disabledOnly = StageClass.GetMenuHtml(new List<StageModel.MoMenu> { new StageModel.MoMenu { Id = 4 } });
            Assert.DoesNotContain("<li", disabledOnly);
            Assert.Equal("", StageClass.GetMenuHtml(new List<StageModel.MoMenu>()));
        }

        [Fact]
        public void AnActionNeedsItsOwnMenuLink()
        {
            var context = new System.Web.Mvc.ControllerContext { HttpContext = new HttpContextWrapper(TestDb.Request("http://localhost/Subject/Index")) };
            // A fresh Sid keeps this cache entry apart from any other cached under that key.
            context.HttpContext.Request.Cookies.Add(new HttpCookie("Sid", "perm_" + Guid.NewGuid().ToString("N")));
            var index = new System.Web.Mvc.ReflectedControllerDescriptor(typeof(SubjectController)).GetCanonicalActions().First(b => b.ActionName == "Index");
            // Caches a user whose only menu has the given link, then runs the login and menu check
            // for SubjectController.Index. A null result means the action may run.
            Func<string, System.Web.Mvc.ActionResult> check = link =>
            {
                var user = new StageModel.MoUserData { Menus = new List<StageModel.MoMenu> { new StageModel.MoMenu { Link = link } } };
                CacheRepository.Current().SetCache(context.HttpContext.Request.Cookies["Sid"].Value, user, 1);
                return CheckActionLoginAttribute.CheckLoginAndMenu(index, context, true);
            };
            // Matching ignores case and the query string. /Subject/IndexAll is a different path,
            // so it redirects to the error page.
            Assert.Null(check("/subject/index?x=1"));
            Assert.Equal("/Error?msg=无权限访问该地址", ((System.Web.Mvc.RedirectResult)check("/Subject/IndexAll")).Url);
        }

        [Fact]
        public void RolesAndLog()
        {
            Assert.Equal("问卷管理员", Assert.Single(StageClass.GetAllRoles()).Name);

            // With no HttpContext.Current nothing is logged and false comes back. Once there is a
            // request, ServerIp gets host and port, and FunName gets path plus query.
            Assert.False(StageClass._WriteLog("no request"));
            TestDb.Request("http://localhost:1001/Home/Index", "a=1");
            Assert.True(StageClass._WriteLog("日志"));
            using (var db = new StageEntities())
            {
                var log = db.MoLogs.Single(b => b.LogContent == "日志");
                Assert.Equal("localhost:1001", log.ServerIp);
                Assert.Equal("/Home/Index?a=1", log.FunName);
            }
        }

        [Fact]
        public void PageResultReadsItsPageFromTheRequest()
        {
            var page = new StageModel.MoPageResult<T_Answer>();
            using (var db = new ZalteToQuestion())
            {
                page.MoPageContent(db.T_Answer.Where(b => b.QuId <= 2), b => b.AnsId);
                // With no request the paging values stay unset, so PageSize is 0.
                Assert.Equal(0, page.PageSize);

                TestDb.Request("http://localhost/x", "pageSize=3&currentPage=2");
                // pageSize=3 and currentPage=2 ask for the second page of three. With false, AnsId
                // sorts ascending, so 4, 5, 6 come back and PageTotal is 3.
                page.MoPageContent(db.T_Answer.Where(b => b.QuId <= 2), b => b.AnsId, b => b, false);
                Assert.Equal(3, page.PageTotal);
                Assert.Equal(new[] { 4, 5, 6 }, page.MoResult.Select(b => b.AnsId).ToArray());

                // Leaving out the last argument sorts descending, so the same page holds 4, 3, 2.
                // The request set above still supplies the page values.
                page.MoPageContent(db.T_Answer.Where(b => b.QuId <= 2), b => b.AnsId, b => b);
                Assert.Equal(new[] { 4, 3, 2 }, page.MoResult.Select(b => b.AnsId).ToArray());
            }
        }
    }

    public class ZalteToQuestionTests : TestBase
    {
        /// <summary>
        /// Puts the given operator id where QuestionController reads its user, so a test can act as
        /// any user.
        /// </summary>
        private class QuestionControllerOf : QuestionController
        {
            public QuestionControllerOf(int operatorId)
            {
                _userData = new StageModel.MoUserData { Id = operatorId };
            }
        }

        [Fact]
        public void ChartDataIsOnlyTheOperatorsOwn()
        {
            TestDb.Ensure();
            // For subject 1, operator 1 gets three chart entries and operator 2 gets none.
            Assert.Equal(3, ((IEnumerable<object>)((StageModel.MoData)new QuestionControllerOf(1).QuestionChartsData(1).Data).Data).Count());
            Assert.Empty((IEnumerable<object>)((StageModel.MoData)new QuestionControllerOf(2).QuestionChartsData(1).Data).Data);
        }

        [Fact]
        public void SubjectWithQuestionsAnswersAndSubmissions()
        {
            TestDb.Ensure();
            using (var db = new ZalteToQuestion())
            {
                var subject = new T_Subject { SubName = "新问卷", Status = 1, CreateTime = DateTime.Now, OperateTime = DateTime.Now };
                var question = new T_Question { Title = "单选", Ntype = 1, Status = 1, Score = 2.5m, CreateTime = DateTime.Now, OperateTime = DateTime.Now };
                question.T_Answer.Add(new T_Answer { AnsTitle = "A", Status = 1, CreateTime = DateTime.Now, OperateTime = DateTime.Now });
                subject.T_Question.Add(question);
                // One SaveChanges stores the subject with its question and answer. A SubId above 1
                // places it after seeded subject 1.
                db.T_Subject.Add(subject);
                db.SaveChanges();
                Assert.True(subject.SubId > 1);

                // AnsContent holds the chosen answer's id followed by a comma.
                db.T_UserSubject.Add(new T_UserSubject { UserId = 9001, SubId = subject.SubId, NickName = "匿名", CreateTime = DateTime.Now });
                db.T_UserQuestion.Add(new T_UserQuestion { UserQuId = 9002, UserId = 9001, QuId = question.QuId });
                db.T_UserAnswer.Add(new T_UserAnswer { UserId = 9001, UserQuId = 9002, AnsContent = question.T_Answer.First().AnsId + "," });
                db.SaveChanges();
            }
            // A second context reads the rows back from the database, not from objects the first
            // one tracked.
            using (var db = new ZalteToQuestion())
            {
                var seeded = db.T_Subject.Single(b => b.SubId == 1);
                Assert.Equal(new[] { 1, 2, 3 }, seeded.T_Question.Select(b => b.Ntype).OrderBy(b => b));
                Assert.Equal(3, seeded.T_Question.Single(b => b.Ntype == 1).T_Answer.Count);

                var submission = db.T_UserSubject.Include(b => b.T_Subject).Single(b => b.UserId == 9001);
                Assert.Equal("新问卷", submission.T_Subject.SubName);
                var answer = submission.T_UserQuestion.Single().T_UserAnswer.Single();
                Assert.Equal(2.5m, answer.T_UserQuestion.T_Question.Score);
                Assert.Equal(answer.T_UserQuestion.T_Question.T_Answer.Single().AnsId + ",", answer.AnsContent);
            }
        }
    }

    public class UserValidateTests : TestBase
    {
        /// <summary>
        /// Builds credentials the way the SDK client does: the password's MD5, plus a token that is
        /// the MD5 of the upper-cased user name, key and hash joined by underscores.
        /// </summary>
        private static MoZalteToBaseRequest As(string userName, string password, string tokenKey)
        {
            string pwd = Md5Extend.GetMd5Hash(password);
            return new MoZalteToBaseRequest { UserName = userName, UserPwd = pwd, Token = Md5Extend.GetMd5Hash(string.Format("{0}_{1}_{2}", userName.ToUpper(), tokenKey.ToUpper(), pwd.ToUpper())) };
        }

        /// <summary>
        /// The filter before the action, as Web API runs it: null when the action may run.
        /// </summary>
        private static MoZalteToBaseResponse Filter(MoEnumHelper.ApiKeyId api, MoZalteToBaseRequest request)
        {
            // A bare request with its own configuration is enough for the attribute to build a
            // refusal response.
            var message = new HttpRequestMessage();
            message.SetConfiguration(new HttpConfiguration());
            var context = new HttpActionContext { ControllerContext = new HttpControllerContext { Request = message } };
            context.ActionArguments["request"] = request;
            new UserValidateAttribute(api).OnActionExecuting(context);
            // A refusal sets context.Response with a MoZalteToBaseResponse body. No response means
            // the action would run.
            return context.Response == null ? null : (MoZalteToBaseResponse)((ObjectContent)context.Response.Content).Value;
        }

        private static int NowNum(int userId, int apiId)
        {
            using (var db = new StageEntities())
            {
                return db.MoApiRelations.Single(b => b.UserId == userId && b.ApiId == apiId).NowNum;
            }
        }

        private static void AddUser(string name, int status, int maxNum, int nowNum)
        {
            using (var db = new StageEntities())
            {
                var user = new MoApiUser { UserName = name, UserPwd = Md5Extend.GetMd5Hash("pwd"), TokenKey = "tk", Status = status, CreateTime = DateTime.Now };
                // Each added user gets the key tk and one relation, to API 3, with the given limit
                // and count.
                user.MoApiRelations.Add(new MoApiRelation { ApiId = 3, MaxNum = maxNum, NowNum = nowNum, CreateTime = DateTime.Now });
                db.MoApiUsers.Add(user);
                db.SaveChanges();
            }
        }

        [Fact]
        public void SuccessCountsTheCall()
        {
            TestDb.Ensure();
            int before = NowNum(1, 4);
            // The seeded demo_user passes for IP定位, and the check adds one to that relation's
            // NowNum.
            Assert.Null(Filter(MoEnumHelper.ApiKeyId.IP定位, As("demo_user", "your_password", "your_token_key")));
            Assert.Equal(before + 1, NowNum(1, 4));
        }

        [Fact]
        public void Refusals()
        {
            TestDb.Ensure();
            var good = As("demo_user", "your_password", "your_token_key");
            // The status codes are 2 for no request, 4 when the key, password or user name does
            // not match, and 5 for API id 9.
            Assert.Equal(2, Filter(MoEnumHelper.ApiKeyId.天气情况, null).Status);
            Assert.Equal(4, Filter(MoEnumHelper.ApiKeyId.天气情况, As("demo_user", "your_password", "other_key")).Status);
            Assert.Equal(4, Filter(MoEnumHelper.ApiKeyId.天气情况, As("demo_user", "wrong", "your_token_key")).Status);
            Assert.Equal(4, Filter(MoEnumHelper.ApiKeyId.天气情况, As("nobody", "your_password", "your_token_key")).Status);
            Assert.Equal(5, Filter((MoEnumHelper.ApiKeyId)9, good).Status);

            AddUser("stopped", 0, 10, 0);
            var stopped = Filter(MoEnumHelper.ApiKeyId.天气情况, As("stopped", "pwd", "tk"));
            // A user with Status 0 gets 12 and a message.
            Assert.Equal(12, stopped.Status);
            Assert.False(string.IsNullOrWhiteSpace(stopped.Msg));

            AddUser("used_up", 1, 2, 2);
            // used_up is at its limit of 2 on API 3, which gives 11. IP定位 gives 10, since that
            // user has no relation to it. The refused calls leave the count at 2.
            Assert.Equal(11, Filter(MoEnumHelper.ApiKeyId.天气情况, As("used_up", "pwd", "tk")).Status);
            Assert.Equal(10, Filter(MoEnumHelper.ApiKeyId.IP定位, As("used_up", "pwd", "tk")).Status);
            Assert.Equal(2, NowNum(3, 3));
        }
    }

    public class SiteStartTests : TestBase
    {
        [Fact]
        public void FactoryPageSharesTheHeadmasterAndTheBelle()
        {
            var home = new HomeController();
            // The second controller's log repeats the headmaster 0 and belle 6 names from the
            // first. Those objects are shared rather than made per controller.
            home.FatoryPattern();
            Assert.Equal("家长小明1：老师你好\n老师小明2：你好，家长\n学生小明3：我是小明3，老师您好。\n学生小明4：我是学生\n学生：我是学生\n", home.ViewBag.SimpleFactoryLog.ToString());
            Assert.Equal("校长小明0：我是校长。\n校长小明0：我是校长!\n校花小明6：我是校花。\n校花小明6：我是校花!\n", home.ViewBag.SingltonLog.ToString());

            var next = new HomeController();
            next.FatoryPatternTest();
            Assert.Equal("校长小明0：我是校长!\n校花小明6：我是校花!\n", next.ViewBag.SingltonLog.ToString());
        }

        [Fact]
        public async Task UnityBuildsValuesControllerWithTheBlogSite()
        {
            var config = new HttpConfiguration();
            // Register sets up the dependency resolver on config. A scope from it builds
            // ValuesController with its dependencies, and Get(1) yields 8 posts.
            MvcApplication.Register(config);
            using (var scope = config.DependencyResolver.BeginScope())
            {
                var controller = Assert.IsType<ValuesController>(scope.GetService(typeof(ValuesController)));
                var posts = (await controller.Get(1)).ToList();
                Assert.Equal(8, posts.Count);
                Assert.Equal("张三", posts[0].Author);
            }
        }

        [Fact]
        public async Task ApiValuesThroughTheSite()
        {
            using (var client = new HttpClient())
            {
                // This goes over real HTTP, so the site must be listening on port 1001. The Origin
                // from another host makes the site answer with a wildcard allow-origin header.
                var request = new HttpRequestMessage(HttpMethod.Get, "http://localhost:1001/api/values?task=2");
                request.Headers.Add("Origin", "http://other.localhost");
                var response = await client.SendAsync(request);
                Assert.Equal("*", response.Headers.GetValues("Access-Control-Allow-Origin").Single());
                var posts = await response.Content.ReadAsAsync<List<MoBlog>>();
                // task=2 gives 16 posts, twice the 8 that Get(1) returned above. The first post is
                // checked field by field, including the formatted PublishTime.
                Assert.Equal(16, posts.Count);
                Assert.Equal("ASP.NET MVC 路由（上）", posts[0].Title);
                Assert.Equal("http://localhost:1002/p/1000.html", posts[0].Url);
                Assert.Equal("2024-01-01 08:00", posts[0].PublishTime);
                // 80 pages are cut to 50, past the stand-in's last post.
                Assert.Equal(40, (await (await client.GetAsync("http://localhost:1001/api/values?task=80")).Content.ReadAsAsync<List<MoBlog>>()).Count);
            }
        }
    }
}
