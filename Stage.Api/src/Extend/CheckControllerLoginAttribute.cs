namespace Stage.Api.Extend
{
    using System.Net.Http;
    using System.Web.Mvc;

    /// <summary>
    /// 检查登录状态的过滤器
    /// </summary>
    public class CheckControllerLoginAttribute : AuthorizeAttribute
    {
        private bool _IsAuthor = false;
        /// <summary>
        /// 构造函数 带参数 是否需要权限认证 默认 不需要
        /// </summary>
        public CheckControllerLoginAttribute(bool IsAuthor = false)
        {
            _IsAuthor = IsAuthor;
        }
        /// <summary>
        /// 授权判断
        /// </summary>
        /// <param name="filterContext"></param>
        public override void OnAuthorization(AuthorizationContext filterContext)
        {
            // Whatever CheckLoginAndMenu returns becomes the result; a null result lets the action
            // run, and a non-null one replaces it.
            filterContext.Result = CheckActionLoginAttribute.CheckLoginAndMenu(filterContext.ActionDescriptor, filterContext, _IsAuthor);
        }
    }
}
