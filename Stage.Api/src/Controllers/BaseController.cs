using System.Web.Mvc;
using Stage.Api.Extend;
using static Stage.Com.Extend.StageModel;

namespace Stage.Api.Controllers
{
    /// <summary>
    /// 需要登录的控制器: a visitor who is not logged in goes to the login page; _userData is the
    /// logged-in user.
    /// </summary>
    [CheckControllerLogin]
    public abstract class BaseController : Controller
    {
        protected MoUserData _userData;

        protected override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            _userData = UserLoginExtend.BaseSession<MoUserData>(HttpContext);
            base.OnActionExecuting(filterContext);
        }
    }
}
