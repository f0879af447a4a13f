using System.Text;
using System.Web;
using System.Web.Mvc;

namespace PagerExtend
{
    /// <summary>
    /// 分页
    /// </summary>
    public static class HtmlHelperExtensions
    {
        /// <summary>
        /// 分页参数
        /// </summary>
        public class MoPagerOption
        {
            /// <summary>
            /// 当前页, from 1
            /// </summary>
            public int CurrentPage { get; set; }
            public int PageSize { get; set; }
            /// <summary>
            /// 总条数
            /// </summary>
            public int Total { get; set; }
            /// <summary>
            /// 页面地址: page n links to RouteUrl/n
            /// </summary>
            public string RouteUrl { get; set; }
        }

        /// <summary>
        /// 分页链接: the total, previous and next, and a link for every page; the current page is
        /// not a link.
        /// </summary>
        public static MvcHtmlString Pager(this HtmlHelper html, MoPagerOption option)
        {
            int pages = option.PageSize <= 0 ? 1 : (option.Total + option.PageSize - 1) / option.PageSize;
            var sb = new StringBuilder();
            sb.AppendFormat("<div class='pager'><span>共{0}条</span> ", option.Total);
            string url = HttpUtility.HtmlAttributeEncode(option.RouteUrl);
            if (option.CurrentPage > 1)
            {
                sb.AppendFormat("<a href='{0}/{1}'>上一页</a> ", url, option.CurrentPage - 1);
            }
            for (int page = 1; page <= pages; page++)
            {
                sb.AppendFormat(page == option.CurrentPage ? "<b>{1}</b> " : "<a href='{0}/{1}'>{1}</a> ", url, page);
            }
            if (option.CurrentPage < pages)
            {
                sb.AppendFormat("<a href='{0}/{1}'>下一页</a>", url, option.CurrentPage + 1);
            }
            sb.Append("</div>");
            return MvcHtmlString.Create(sb.ToString());
        }
    }
}
