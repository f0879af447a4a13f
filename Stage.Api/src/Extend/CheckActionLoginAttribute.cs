using static Stage.Com.Extend.StageModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace Stage.Api.Extend
{
    /// <summary>
    /// 验证是否有访问某页面的权限 cookies中存储相关权限信息 session已经丢失
    /// 调用时，加入特性,在某控制器或者方法上加上特性
    /// 或者在控制器或者方法的头结点上添加
    /// </summary>
    public class CheckActionLoginAttribute : ActionFilterAttribute
    {
        bool _IsAuthor = false;//是否权限验证
        public CheckActionLoginAttribute(bool IsAuthor = true)
        {
            _IsAuthor = IsAuthor;
        }

        /// <summary>
        ///访问action之前执行的方法
        /// </summary>
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            // 检测未登录和权限信息 //父类中写了虚方法OnActionExecuting
            filterContext.Result = CheckLoginAndMenu(filterContext.ActionDescriptor, filterContext, _IsAuthor);
        }

        /// <summary>
        /// 是否登录和权限
        /// null 成功
        /// 非null 失败 用户未登录或者无权限
        /// </summary>
        public static ActionResult CheckLoginAndMenu(ActionDescriptor descript, ControllerContext context, bool IsAuthor)
        {
            MoUserData user = new MoUserData();

            ActionResult result = UserLoginExtend.BaseCheckLogin<MoUserData>(context.HttpContext, out user, 30, "/User/Login");

            // A non-null result from the login check is returned unchanged, so permissions are
            // checked only for a signed-in user.
            if (result != null)
            {
                return result;
            }
            else
            {
                if (IsAuthor)
                {
                    
                    // The path comes from the controller and action names, not the request URL, so
                    // query strings and route values never affect the match.
                    string returnUrl = string.Format("/{0}/{1}", descript.ControllerDescriptor.ControllerName, descript.ActionName);

                    // 根据当前登录用户获取对应的权限菜单列表
                    List<MoMenu> menulist = user.Menus;

                    // Blank links are skipped, which also keeps ToUpper from running on a null
                    // Link.
                    var links = menulist.Where(b => !string.IsNullOrWhiteSpace(b.Link));

                    // The link's path, without its query string, must be the action's path; case
                    // does not matter, and "/User/Edit" does not match a menu link "/User/EditAll".
                    bool isContain = links.Any(b => string.Equals(b.Link.Split('?')[0], returnUrl, StringComparison.OrdinalIgnoreCase));

                    if (!isContain)
                    {
                        return new RedirectResult(string.Format("{0}", "/Error?msg=无权限访问该地址"));
                    }
                }
            }
            // Null leaves filterContext.Result empty, so the action runs.
            return null;
        }

    }
}
