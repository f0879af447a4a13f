/*
 * Builds the back-office menu tree and its sidebar HTML, reads roles, and writes request logs to
 * the database. GetAllMenus takes the flat menu rows from the Redis cache under KeyMenuAll, fills
 * that cache from the database on a miss, and hands the rows to SetMenuById, which nests them by
 * ParentId starting from 0. GetMenuHtml renders that tree, keeping only entries whose Id appears
 * in the caller's menu list or which lead to one, and GetMenuById searches the same tree shape.
 * The two log writers read HttpContext.Current and report success as a bool instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Stage.Model;

namespace Stage.Com.Extend
{
    /// <summary>
    /// Stage中的扩展类
    /// </summary>
    public class StageClass
    {

        /// <summary>
        /// 获取菜单缓存key
        /// </summary>
        public static string KeyMenuAll = "MenuAll";

        /// <summary>
        /// 获取全部菜单(有层级)
        /// </summary>
        /// <returns></returns>
        public static List<StageModel.MoMenu> GetAllMenus(bool isEnable = false)
        {
            List<StageModel.MoMenu> listResults = new List<StageModel.MoMenu>();

            List<Stage.Model.MoMenu> menu = new List<Stage.Model.MoMenu>();
            try
            {
                // The cache holds the flat list, not the tree, so the isEnable filter and the
                // nesting are redone on every call; a null result is treated as a cache miss.
                menu = CacheRepository.Current(CacheType.RedisCache).GetCache<List<Stage.Model.MoMenu>>(KeyMenuAll, false);
                if (menu == null)
                {
                    menu = new List<Stage.Model.MoMenu>();
                    List<Stage.Model.MoMenu> list = new List<Stage.Model.MoMenu>();
                    using (StageEntities context = new StageEntities())
                    {
                        list = context.MoMenus.ToList();
                    }
                    // An empty table returns an empty list and writes nothing to the cache, so
                    // every later call goes back to the database until rows exist.
                    if (list.Count <= 0)
                    {
                        return listResults;
                    }

                    foreach (var item in list)
                    {
                        // Rows are copied field by field before caching.
                        menu.Add(new Stage.Model.MoMenu()
                        {
                            Id = item.Id,
                            ParentId = item.ParentId,
                            Des = item.Des,
                            Icon = item.Icon,
                            IsEnable = item.IsEnable,
                            IsMenu = item.IsMenu,
                            Link = item.Link,
                            Name = item.Name,
                            Sort = item.Sort
                        });
                    }
                    // 保存到缓存
                    CacheRepository.Current(CacheType.RedisCache).SetCache<List<Stage.Model.MoMenu>>(KeyMenuAll, menu, 300, false);
                }

                // With isEnable, disabled rows are removed before nesting, so a disabled parent
                // also hides all its descendants: their ParentId no longer matches any kept row,
                // and SetMenuById never reaches them.
                if (isEnable)
                {
                    listResults = SetMenuById(menu.Where(b => b.IsEnable).ToList(), 0);
                }
                else
                {
                    listResults = SetMenuById(menu.ToList(), 0);
                }

            }
            catch (Exception ex)
            {
                // Any failure, cache or database, is reported by this exception, with the original
                // one as its inner exception.
                throw new Exception("还能再坑点么", ex);
            }

            return listResults;
        }

        /// <summary>
        /// 获取角色列表
        /// </summary>
        /// <returns></returns>
        public static List<MoRole> GetAllRoles()
        {
            List<Stage.Model.MoRole> list = new List<Stage.Model.MoRole>();

            try
            {
                using (StageEntities context = new StageEntities())
                {
                    // A database error goes on to the caller, so failure is not taken for no roles.
                    list = context.MoRoles.ToList();
                }
            }
            catch (Exception ex)
            {
                // A bare throw passes the exception on with its original stack trace.
                throw;
            }

            return list;
        }

        /// <summary>
        /// 递归获取菜单数据
        /// </summary>
        /// <param name="list"></param>
        /// <param name="nParentId"></param>
        /// <returns></returns>
        static List<StageModel.MoMenu> SetMenuById(List<Stage.Model.MoMenu> list, int nParentId)
        {
            // Returns the children of nParentId in list order, each with its own children nested
            // by calling itself with that child's Id. Example: rows (Id 1, ParentId 0), (2, 1) and
            // (3, 1) with nParentId 0 give one node 1 whose ListMenu is [2, 3], and 2 and 3 get
            // empty, non-null ListMenu lists. Rows whose ParentId matches no reached node are left
            // out.
            List<StageModel.MoMenu> listResults = new List<StageModel.MoMenu>();

            if (list.Count <= 0)
            {
                return listResults;
            }

            // Each level scans the whole flat list, so building the tree costs one full pass per
            // node.
            foreach (Stage.Model.MoMenu item in list.Where(b => b.ParentId == nParentId))
            {
                // IsEnable is not carried over, because the output type has no such property.
                StageModel.MoMenu menu = new StageModel.MoMenu()
                {
                    Id = item.Id,
                    Link = item.Link,
                    Des = item.Des,
                    Icon = item.Icon,
                    Name = item.Name,
                    ParentId = item.ParentId,
                    Sort = item.Sort,
                    IsMenu = item.IsMenu,
                };

                menu.ListMenu = SetMenuById(list, menu.Id);
                listResults.Add(menu);
            }

            return listResults;
        }

        /// <summary>
        /// 根据Id获取菜单
        /// </summary>
        /// <param name="menus"></param>
        /// <param name="Id"></param>
        /// <returns></returns>
        public static StageModel.MoMenu GetMenuById(List<StageModel.MoMenu> menus, int Id)
        {
            // The placeholder with Id 0 and Name "无" stands for not found, so callers can test Id
            // > 0.
            StageModel.MoMenu item = new StageModel.MoMenu();
            item.Name = "无";
            // Depth-first search. The recursion needs every ListMenu to be a list, which trees
            // built by SetMenuById provide.
            foreach (StageModel.MoMenu menu in menus)
            {
                if (menu.Id == Id)
                {
                    item = menu;
                    break;
                }

                // Each child search overwrites item, so when nothing matches, the result is the
                // placeholder from the last search, still with Id 0. A found node is returned as
                // the same object held in the tree.
                item = GetMenuById(menu.ListMenu, Id);

                if (item != null && item.Id > 0)
                {
                    break;
                }
            }

            return item;
        }

        /// <summary>
        /// 左侧菜单生成
        /// </summary>
        /// <param name="menus"></param>
        /// <param name="listMenu"></param>
        /// <returns></returns>
        public static string GetMenuHtml(List<StageModel.MoMenu> menus, List<StageModel.MoMenu> listMenu = null, string parentName = "", string ulClass = "nav nav-list")
        {
            // The Sid cookie value becomes the token query value on every granted leaf link,
            // URL-encoded and then HTML-encoded. With no cookie the token is empty.
            string Sid = string.Empty; // 用户ID
            HttpCookie cookie = HttpContext.Current.Request.Cookies.Get("Sid");
            if (cookie != null)
            {
                Sid = cookie.Value; // 用户ID
            }
            
            if (listMenu == null)
            {
                // Only the top call normally passes null. Recursive calls pass a child list, so
                // the cache is read once per render, and the tree holds only enabled menus.
                listMenu = GetAllMenus(true).ToList();// 改为从缓存中获取
            }

            // menus is the set of entries the user may open, matched by Id. When it is empty,
            // nothing is rendered.
            if (listMenu == null || listMenu.Count <= 0 || menus.Count <= 0)
                return "";



            string _url = HttpContext.Current.Request.Path; // 获取请求当前页面的URL(虚拟路径，实际页面路径)
            StringBuilder strHtml = new StringBuilder(string.Empty);
            strHtml.AppendFormat("<ul class='submenu {0}'>", ulClass);
            foreach (StageModel.MoMenu item in listMenu)
            {
                if (!item.IsMenu)
                    continue;

                // Membership is tested by Id only, with a linear scan of menus for each item.
                bool isContain = menus.Any(b => b.Id == item.Id);

                // Builds the breadcrumb that is passed to children and written to data-menus. At
                // the top parentName is "", so an item "System" gives "|System" and its child
                // "Users" gives "|System|Users".
                string final_name = parentName + "|" + item.Name;

                // When the item itself is not granted, it is shown only as a folder around granted
                // descendants, and a leaf that is not granted is skipped.
                if (!isContain)
                {
                    if (item.ListMenu == null || item.ListMenu.Count <= 0)
                    {
                        continue;
                    }

                    // This is a substring test on the request path: a Link of "/User" matches
                    // "/User/Edit" and also "/UserList". The chosen class becomes the child list's
                    // ulClass, so a folder whose Link matches starts expanded.
                    string strShow = string.IsNullOrWhiteSpace(item.Link) ? "nav-hide" : (_url.Contains(item.Link) ? "nav-show" : "nav-hide");

                    string direModal = GetMenuHtml(menus, item.ListMenu, final_name, strShow);

                    // Recursive calls pass only "nav-hide" or "nav-show", and neither contains
                    // "li". A submenu with no granted entries therefore comes back as "<ul
                    // class='submenu nav-hide'></ul>", and the folder is dropped.
                    if (string.IsNullOrWhiteSpace(direModal) || !direModal.Contains("li"))
                    {
                        continue;
                    }

                    // The child HTML goes in unencoded because it is already built markup; the
                    // name and icon are encoded.
                    strHtml.AppendFormat(@"
                        
                            <li class=''>
                                <a href='#' data-url='{0}' class='dropdown-toggle'>
                                    <i class='menu-icon fa {3}'></i>
                                    <span class='menu-text'> {1} </span>
                                    <b class='arrow fa fa-angle-down'></b>
                                </a>
                                <b class='arrow'></b>
                                {2}
                            </li>
                        ", "", HttpUtility.HtmlEncode(item.Name), direModal, HttpUtility.HtmlEncode(string.IsNullOrEmpty(item.Icon) ? StageModel.MoIcon.Default : item.Icon));
                }
                else
                {
                    // A granted leaf becomes a link that carries the page, token, breadcrumb and
                    // description in data attributes.
                    if ((item.ListMenu == null || item.ListMenu.Count <= 0))
                    {
                        strHtml.AppendFormat(@"
                        
                            <li class=''>
                                <a href='#' data-url='{0}?token={5}' data-menus='{3}' data-des='{4}'>
                                    <i class='menu-icon fa {2}'></i>
                                    <span class='menu-text'> {1} </span>
                                </a>

                                <b class='arrow'></b>
                            </li>
                        ", HttpUtility.HtmlEncode(item.Link), HttpUtility.HtmlEncode(item.Name), HttpUtility.HtmlEncode(string.IsNullOrEmpty(item.Icon) ? StageModel.MoIcon.Default : item.Icon), HttpUtility.HtmlEncode(final_name), HttpUtility.HtmlEncode(item.Des), HttpUtility.HtmlEncode(HttpUtility.UrlEncode(Sid)));
                    }
                    else
                    {
                        string strShow = string.IsNullOrWhiteSpace(item.Link) ? "nav-hide" : (_url.Contains(item.Link) ? "nav-show" : "nav-hide");

                        // A granted folder is shown even when none of its children are granted,
                        // because this branch does not check the child HTML.
                        strHtml.AppendFormat(@"
                        
                            <li class=''>
                                <a href='#' data-url='{0}' class='dropdown-toggle'>
                                    <i class='menu-icon fa {3}'></i>
                                    <span class='menu-text'> {1} </span>
                                    <b class='arrow fa fa-angle-down'></b>
                                </a>
                                <b class='arrow'></b>
                                {2}
                            </li>
                        ", "", HttpUtility.HtmlEncode(item.Name), GetMenuHtml(menus, item.ListMenu, final_name, strShow), HttpUtility.HtmlEncode(string.IsNullOrEmpty(item.Icon) ? StageModel.MoIcon.Default : item.Icon));
                    }
                }

            }

            strHtml.Append("</ul>");
            return strHtml.ToString();
        }

        /// <summary>
        /// 写入日志
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        public static async Task<bool> _WriteLogAsync(string content)
        {
            // Any failure, such as a missing HttpContext, a database error or a failed save, is
            // caught and gives false. A result of true means at least one row was saved.
            bool tag = false;
            try
            {
                var request = HttpContext.Current.Request;
                using (StageEntities context = new StageEntities())
                {
                    // ServerIp is the host and port of the request URL, for example
                    // "localhost:8080". FunName is the raw path including the query string.
                    context.MoLogs.Add(new MoLog()
                    {
                        LogContent = content,
                        CreateTime = DateTime.Now,
                        FunName = request.RawUrl,
                        ServerIp = string.Format("{0}:{1}", request.Url.Host, request.Url.Port),
                        UserIp = request.UserHostAddress,
                    });

                    tag = await context.SaveChangesAsync() > 0;
                }
            }
            catch (Exception e)
            {
            }

            return tag;
        }

        /// <summary>
        /// 写入日志
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        public static bool _WriteLog(string content)
        {
            bool tag = false;
            try
            {
                var request = HttpContext.Current.Request;
                using (StageEntities context = new StageEntities())
                {
                    context.MoLogs.Add(new MoLog()
                    {
                        LogContent = content,
                        CreateTime = DateTime.Now,
                        FunName = request.RawUrl,
                        ServerIp = string.Format("{0}:{1}", request.Url.Host, request.Url.Port),
                        UserIp = request.UserHostAddress,
                    });

                    // Does the same work as _WriteLogAsync but blocks on SaveChanges.
                    tag = context.SaveChanges() > 0;
                }
            }
            catch (Exception e)
            {
            }

            return tag;
        }
    }
}
