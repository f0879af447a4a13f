/*
 * Holds the data shapes passed between the back-office pages and StageClass: a result envelope,
 * user and role data, menu tree nodes, icon class names, error details, search filters and a
 * paging holder. MoMenu nodes nest through ListMenu, which StageClass fills from ParentId and
 * walks when rendering the sidebar. MoPageResult is the only type with logic: MoPageContent reads
 * pageSize and currentPage from the current request, counts the query, and, when a selector is
 * given, stores an ordered, paged and projected query in MoResult without running it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace Stage.Com.Extend
{
    /// <summary>
    /// model class
    /// </summary>
    public class StageModel
    {
        /// <summary>
        /// 返回数据
        /// </summary>
        public class MoData
        {
            /// <summary>
            /// Defaults to false, so a MoData whose IsOk is never set reads as a failure.
            /// </summary>
            bool isOk = false;
            public bool IsOk { get { return isOk; } set { isOk = value; } }
            string msg;
            /// <summary>
            /// 消息
            /// </summary>
            public string Msg { get { return msg; } set { msg = value; } }
            /// <summary>
            /// Untyped payload; readers must cast it to whatever type the producer stored.
            /// </summary>
            object data;
            /// <summary>
            /// 数据
            /// </summary>
            public object Data { get { return data; } set { data = value; } }
        }

        /// <summary>
        /// 用户model（对外的）
        /// </summary>
        public class MoUserData
        {
            int id = 0;
            /// <summary>
            /// Id
            /// </summary>
            public int Id { get { return id; } set { id = value; } }
            string userName;
            /// <summary>
            /// 用户名
            /// </summary>
            public string UserName { get { return userName; } set { userName = value; } }
            string nickName;
            /// <summary>
            /// 昵称
            /// </summary>
            public string NickName { get { return nickName; } set { nickName = value; } }
            string email;
            /// <summary>
            /// 邮箱
            /// </summary>
            public string Email { get { return email; } set { email = value; } }
            string tel;
            /// <summary>
            /// 电话
            /// </summary>
            public string Tel { get { return tel; } set { tel = value; } }
            bool sex = false;
            /// <summary>
            /// 性别
            /// </summary>
            public bool Sex { get { return sex; } set { sex = value; } }
            string introduce;
            /// <summary>
            /// 简介
            /// </summary>
            public string Introduce { get { return introduce; } set { introduce = value; } }
            string photo;
            /// <summary>
            /// 头照
            /// </summary>
            public string Photo { get { return photo; } set { photo = value; } }
            string birthday;
            /// <summary>
            /// 生日
            /// </summary>
            public string Birthday { get { return birthday; } set { birthday = value; } }
            string _addr;
            /// <summary>
            /// 地址
            /// </summary>
            public string Addr { get { return _addr; } set { _addr = value; } }
            string blog;
            /// <summary>
            /// 個人博客
            /// </summary>
            public string Blog { get { return blog; } set { blog = value; } }
            /// <summary>
            /// Stays null until assigned; nothing in these types fills it.
            /// </summary>
            List<MoMenu> listMenuItems;
            /// <summary>
            /// 用户拥有的菜单
            /// </summary>
            public List<MoMenu> Menus { get { return listMenuItems; } set { listMenuItems = value; } }
        }

        /// <summary>
        /// 菜单管理
        /// </summary>
        public class MoMenu
        {
            int id = 0;
            /// <summary>
            /// id
            /// </summary>
            public int Id { get { return id; } set { id = value; } }
            string name;
            /// <summary>
            /// 名称
            /// </summary>
            public string Name { get { return name; } set { name = value; } }
            /// <summary>
            /// Used as the sidebar link target, and tested as a substring of the request path to
            /// choose which folder starts expanded.
            /// </summary>
            string link;
            /// <summary>
            /// 链接
            /// </summary>
            public string Link { get { return link; } set { link = value; } }
            string des;
            /// <summary>
            /// 说明
            /// </summary>
            public string Des { get { return des; } set { des = value; } }
            /// <summary>
            /// When null or empty, the sidebar uses MoIcon.Default.
            /// </summary>
            string icon;
            /// <summary>
            /// 图标
            /// </summary>
            public string Icon { get { return icon; } set { icon = value; } }
            /// <summary>
            /// Copied when the tree is built, but StageClass keeps list order and does not sort by
            /// this value.
            /// </summary>
            int sort = 0;
            /// <summary>
            /// 排序
            /// </summary>
            public int Sort { get { return sort; } set { sort = value; } }
            /// <summary>
            /// The value 0 marks a top-level menu, because StageClass.SetMenuById starts nesting
            /// from ParentId 0.
            /// </summary>
            int parentId = 0;
            /// <summary>
            /// 父ID
            /// </summary>
            public int ParentId { get { return parentId; } set { parentId = value; } }
            /// <summary>
            /// The sidebar leaves out entries with false, together with everything under them.
            /// </summary>
            private bool _isMenu = false;
            /// <summary>
            /// 是否是菜单
            /// </summary>
            public bool IsMenu { get { return _isMenu; } set { _isMenu = value; } }

            /// <summary>
            /// Child nodes. StageClass.SetMenuById always sets a list, which is empty for leaves,
            /// and GetMenuHtml also treats null as having no children.
            /// </summary>
            List<MoMenu> listMenu;

            public List<MoMenu> ListMenu { get { return listMenu; } set { listMenu = value; } }
        }

        /// <summary>
        /// 角色
        /// </summary>
        public class MoRole
        {
            private int id = 0;
            /// <summary>
            /// Id
            /// </summary>
            public int Id { get { return id; } set { id = value; } }
            /// <summary>
            /// 名称
            /// </summary>
            private string name;
            public string Name { get { return name; } set { name = value; } }
            /// <summary>
            /// 说明
            /// </summary>
            private string des;
            public string Des { get { return des; } set { des = value; } }
        }

        /// <summary>
        /// 字体
        /// </summary>
        public class MoIcon
        {
            /// <summary>
            /// Each value is a class name placed after "menu-icon fa" on the sidebar's icon
            /// element. These are plain static fields, so assigning one changes that icon for every
            /// later render.
            /// </summary>
            public static string Default = "fa-caret-right";
            public static string Desktop = "fa-desktop";
            public static string Tachometer = "fa-tachometer";
            public static string List = "fa-list";//列表
            public static string Pencil = "fa-pencil-square-o";//文章
            public static string Listalt = "fa-list-alt";//角色、权限
            public static string Calendar = "fa-calendar";//日历
            public static string Picture = "fa-picture-o";//图片
            public static string Tag = "fa-tag";//标签
            public static string File = "fa-file-o";//文件
        }

        /// <summary>
        /// 错误信息model
        /// </summary>
        public class MoError
        {
            private int code;
            /// <summary>
            /// 错误码
            /// </summary>
            public int Code { get { return code; } set { code = value; } }
            private string errPage;
            /// <summary>
            /// 错误页面
            /// </summary>
            public string ErrPage { get { return errPage; } set { errPage = value; } }
            private string des;
            /// <summary>
            /// 说明
            /// </summary>
            public string Des { get { return des; } set { des = value; } }
            private string returnUrl;
            /// <summary>
            /// 返回URL
            /// </summary>
            public string ReturnUrl { get { return returnUrl; } set { returnUrl = value; } }
            Exception e;
            /// <summary>
            /// 错误对象
            /// </summary>
            public Exception Err { get { return e; } set { e = value; } }

            /// <summary>
            /// A call of new MoError() binds to this constructor, not to the one with defaults, so
            /// Code is 0 and ErrPage and Err are null. Pass at least one argument to get the 404
            /// and "/Error" defaults.
            /// </summary>
            public MoError() { }

            public MoError(int code = 404, string errPage = "/Error", string returnUrl = "", string descripte = "访问出错，请稍后重试或重新登录。")
            {
                this.Code = code;
                this.ErrPage = errPage;
                this.Des = descripte;
                this.ReturnUrl = returnUrl;
                // Err is an empty Exception here instead of null, so code that reads it after this
                // constructor does not need a null check.
                this.Err = new Exception();
            }
        }

        /// <summary>
        /// 搜索参数
        /// </summary>
        public class MoSearch
        {
            /// <summary>
            /// 按姓名搜索
            /// </summary>
            private string txtName = null;
            public string TxtName { get { return txtName; } set { txtName = value; } }

            /// <summary>
            /// 状态(0:作废，1：正常)
            /// </summary>
            private int status;
            /// <summary>
            /// An unset Status reads as 0.
            /// </summary>
            public int Status { get { return status; } set { status = value; } }

            /// <summary>
            /// 开始时间
            /// </summary>
            private DateTime beginTime = new DateTime();
            /// <summary>
            /// Start and end bounds that are never set equal DateTime.MinValue.
            /// </summary>
            public DateTime BeginTime { get { return beginTime; } set { beginTime = value; } }

            /// <summary>
            /// 结束时间
            /// </summary>
            private DateTime endTime = new DateTime();
            public DateTime EndTime { get { return endTime; } set { endTime = value; } }

            /// <summary>
            /// 操作时间
            /// </summary>
            private DateTime operateTime = new DateTime();
            public DateTime OperateTime { get { return operateTime; } set { operateTime = value; } }

        }

        /// <summary>
        /// 分页结果
        /// </summary>
        /// <typeparam name="TResult"></typeparam>
        public class MoPageResult<TResult> where TResult : class, new()
        {
            /// <summary>
            /// Deferred query: it runs only when enumerated, so the data context behind it must
            /// still be open at that point. It stays null when no selector is passed or there is no
            /// HttpContext.
            /// </summary>
            public IQueryable<TResult> MoResult;

            private int pageTotal;//总页数
            /// <summary>
            /// 总页数
            /// </summary>
            public int PageTotal { get { return pageTotal; } set { pageTotal = value; } }

            private int currentPage;//当前页
            /// <summary>
            /// 当前页
            /// </summary>
            public int CurrentPage { get { return currentPage; } set { currentPage = value; } }

            private int pageSize;//每页需要显示的记录数
            /// <summary>
            /// 每页需要显示的记录数
            /// </summary>
            public int PageSize { get { return pageSize; } set { pageSize = value; } }

            /// <summary>
            /// 分页内容
            /// </summary>
            /// <typeparam name="T"></typeparam>
            /// <typeparam name="TKey"></typeparam>
            /// <param name="query"></param>
            /// <param name="desc"></param>
            /// <param name="selector"></param>
            /// <param name="isDesc"></param>
            public void MoPageContent<T, TKey>(IQueryable<T> query, System.Linq.Expressions.Expression<Func<T, TKey>> desc, System.Linq.Expressions.Expression<Func<T, TResult>> selector = null, bool isDesc = true)
                where T : class, new()
            {
                // Outside a web request nothing is set: PageSize, CurrentPage and PageTotal stay
                // 0, and MoResult stays null.
                if (HttpContext.Current == null)
                { return; }

                var request = HttpContext.Current.Request;

                // Missing, non-numeric or non-positive values fall back to 15 per page and page 1.
                int nPageSize, nCurrentPage;
                // Request.Params looks in the query string, form, cookies and server variables, so
                // either a GET or a POST can supply the value.
                this.PageSize = int.TryParse(request.Params["pageSize"], out nPageSize) && nPageSize > 0 ? nPageSize : 15;
                this.CurrentPage = int.TryParse(request.Params["currentPage"], out nCurrentPage) && nCurrentPage > 0 ? nCurrentPage : 1;

                // Runs a count over the whole filtered query before paging.
                int nCount = query.Count();
                // Ceiling division: 31 rows at 15 per page give 2 + 1 = 3 pages, 30 rows give 2,
                // and 0 rows give 0. PageSize is at least 1 here, so the division never has a zero
                // divisor.
                this.PageTotal = nCount / this.PageSize + (nCount % this.PageSize > 0 ? 1 : 0);

                // Without a selector, only the counts are filled, because MoResult's element type
                // can be produced only through the selector.
                if (selector != null)
                {
                    // desc is the sort key in both directions, and isDesc only chooses the order.
                    // Ordering comes before Skip so that pages do not overlap, and LINQ to
                    // Entities rejects Skip on an unordered query.
                    if (isDesc)
                    {
                        query = query.OrderByDescending(desc);
                    }
                    else
                    {
                        query = query.OrderBy(desc);
                    }

                    // Page 3 at 15 per page skips 30 rows and takes up to 15. CurrentPage is not
                    // capped at PageTotal, so a page past the end gives an empty result.
                    this.MoResult = query.Skip((this.CurrentPage - 1) * this.PageSize).Take(this.PageSize).Select(selector);
                }
            }
        }
    }
}
