/*
 * Signs users in and out. The posted name and password are matched against enabled accounts in
 * StageEntities. On a match, the user's profile and role menus become a MoUserData, which is
 * cached in Redis under a session id, and that id is sent to the browser in a cookie. Logout
 * leaves the ending of the session to UserLoginExtend.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Stage.Api.Extend;
using Stage.Com.Extend;
using Stage.Model;
using static Stage.Com.Extend.StageModel;

namespace Stage.Api.Controllers
{
    /// <summary>
    /// 登录与退出: the page that UserLoginExtend and CheckActionLoginAttribute send visitors to.
    /// </summary>
    public class UserController : Controller
    {
        /// <summary>
        /// Minutes a login lasts without a request; each checked request extends it (BaseCheckLogin).
        /// </summary>
        private const int LoginMinutes = 30;

        public ActionResult Login(string returnUrl)
        {
            ViewBag.ReturnUrl = returnUrl;
            return View();
        }

        [HttpPost]
        public ActionResult Login(string userName, string userPwd, string returnUrl)
        {
            // ReturnUrl and UserName go back into the view on every failure, so the form keeps
            // where to go next and the name that was typed; the password is not echoed.
            ViewBag.ReturnUrl = returnUrl;
            ViewBag.UserName = userName;
            // Blank input is turned away before any hashing or database work.
            if (string.IsNullOrWhiteSpace(userName) || string.IsNullOrWhiteSpace(userPwd))
            {
                ViewBag.Msg = "账号和密码不能为空";
                return View();
            }
            // Only the hash is compared with the stored UserPwd, so that column must hold the same
            // Md5Extend hash.
            string pwd = Md5Extend.GetMd5Hash(userPwd);
            MoUserData userData;
            using (var db = new StageEntities())
            {
                // A disabled account fails exactly like a wrong password and gets the same
                // message.
                var user = db.MoUserInfoes.FirstOrDefault(b => b.UserName == userName && b.UserPwd == pwd && b.Status == (int)MoEnumHelper.EmStatus.启用);
                if (user == null)
                {
                    ViewBag.Msg = "账号或密码错误";
                    return View();
                }
                // Built while db is still open, so the role and menu navigation properties are
                // read before it is disposed; Distinct drops a menu reached through two roles.
                userData = new MoUserData
                {
                    Id = user.Id,
                    UserName = user.UserName,
                    NickName = user.NickName,
                    Email = user.Email,
                    Tel = user.Tel,
                    Sex = user.Sex,
                    Introduce = user.Introduce,
                    Photo = user.HeadPhoto,
                    Birthday = user.Birthday,
                    Addr = user.Addr,
                    Blog = user.Blog,
                    // The menus of the user's enabled roles.
                    Menus = user.MoUserAndRoles.Select(b => b.MoRole).Where(b => b.IsEnable)
                        .SelectMany(b => b.MoRoleAndMenus).Select(b => b.MoMenu).Distinct()
                        .Select(b => new StageModel.MoMenu { Id = b.Id, Name = b.Name, Link = b.Link, Des = b.Des, Icon = b.Icon, Sort = b.Sort, ParentId = b.ParentId, IsMenu = b.IsMenu })
                        .ToList()
                };
            }
            string sid = Md5Extend.GetSidMd5Hash(userData.UserName);
            CacheRepository.Current(CacheType.RedisCache).SetCache(sid, userData, LoginMinutes, true);
            // The cookie carries only the sid, and its expiry is set once here, 30 minutes after
            // login.
            Response.SetCookie(new HttpCookie(UserLoginExtend.CookieName, sid) { HttpOnly = true, Expires = DateTime.Now.AddMinutes(LoginMinutes) });
            // Redirects only to a local path; a missing or off-site returnUrl goes to
            // /Subject/Index instead.
            return Redirect(Url.IsLocalUrl(returnUrl) ? returnUrl : "/Subject/Index");
        }

        public ActionResult Logout()
        {
            return UserLoginExtend.BaseLoginOut(HttpContext, "/User/Login");
        }
    }
}
