/*
 * Extension methods on HtmlHelper that build form controls and menu trees as raw markup in a
 * StringBuilder and wrap it in MvcHtmlString, so Razor writes it without encoding it again. The
 * list-based helpers read two named properties from each item by reflection, one for the text and
 * one for the value, and mark the entry that matches a passed-in value as selected or checked.
 * RadioMenuByList and CheckBoxMenuByList call themselves for each MoMenu that has child menus.
 * They nest one ul per level and decide for each level whether it starts shown or hidden.
 */
namespace Stage.Api.Extend
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Web;
    using System.Web.Mvc;
    using Stage.Com.Extend;
    using static Stage.Com.Extend.StageModel;
    /// <summary>
    /// HtmlHelper扩张类
    /// </summary>
    public static class HtmlHelperExtension
    {
        /// <summary>
        /// 根据菜单对象创建菜单
        /// </summary>
        /// <param name="html"></param>
        /// <param name="menus"></param>
        /// <param name="ulClass">一级菜单样式</param>
        /// <returns></returns>
        public static MvcHtmlString CreateMenu(this HtmlHelper html, List<MoMenu> menus, string ulClass = "nav nav-list")
        {
            // Rendering is handed to StageClass.GetMenuHtml with null and an empty string as its
            // second and third arguments, so only the menu list and the top-level ul class change
            // here.
            return MvcHtmlString.Create(StageClass.GetMenuHtml(menus, null, string.Empty, ulClass));
        }

        /// <summary>
        /// 根据枚举类型生成下拉菜单
        /// </summary>
        /// <param name="html"></param>
        /// <param name="ty"></param>
        /// <param name="name"></param>
        /// <param name="isAll"></param>
        /// <param name="selVal"></param>
        /// <param name="sClass"></param>
        /// <returns></returns>
        public static MvcHtmlString DrpDownByEnum(this HtmlHelper html, Type ty, string name = "Status", bool isAll = true,
            int selVal = -1, string sClass = "form-control")
        {
            var strHtml = new StringBuilder(string.Empty);
            // The select is opened with name and CSS class inserted as given, and each enum member
            // then becomes one option.
            strHtml.AppendFormat("<select class='{1}' name='{0}'>", name, sClass);
            // The all option carries -1, the same value as the default selVal.
            if (isAll)
                strHtml.AppendFormat("<option value='{0}'>{1}</option>", "-1", "==全部==");
            // Values come back as boxed enum members, and the (int) unboxing casts below require
            // the enum's underlying type to be int.
            var os = Enum.GetValues(ty);
            for (int i = 0; i < os.Length; i++)
            {
                object o = os.GetValue(i);
                // Parsing the member's own name returns the same member, so sText is its name; for
                // example, a member Open = 1 gives value 1 and text Open.
                var sText = Enum.Parse(ty, o.ToString()).ToString();
                // An option is selected when selVal equals the member's numeric value, so with the
                // default -1 no member matches unless one is defined as -1.
                strHtml.AppendFormat("<option value='{0}' {2}>{1}</option>", (int)o, sText, selVal == (int)o ? "selected='selected'" : "");
            }
            strHtml.Append("</select>");
            return MvcHtmlString.Create(strHtml.ToString());
        }

        /// <summary>
        /// 性别下拉菜单
        /// </summary>
        /// <param name="html"></param>
        /// <param name="name"></param>
        /// <param name="selVal"></param>
        /// <param name="sClass"></param>
        /// <param name="isAll"></param>
        /// <returns></returns>
        public static MvcHtmlString DrpDownBySex(this HtmlHelper html, string name = "Status", int selVal = -1,
            string sClass = "form-control", bool isAll = false)
        {
            var strHtml = new StringBuilder(string.Empty);
            strHtml.AppendFormat("<select class='{1}' name='{0}'>", name, sClass);
            // The sex options post the strings False and True, while selVal is matched as an int:
            // 0 selects 女 (False), 1 selects 男 (True), and -1 selects the all option only when
            // isAll adds it.
            if (isAll)
                strHtml.AppendFormat("<option value='-1' {0}>==全部==</option>", selVal == -1 ? "selected=\"selected\"" : "");
            strHtml.AppendFormat("<option value='False' {0}>女</option>", selVal == 0 ? "selected=\"selected\"" : "");
            strHtml.AppendFormat("<option value='True' {0}>男</option>", selVal == 1 ? "selected=\"selected\"" : "");
            strHtml.Append("</select>");
            return MvcHtmlString.Create(strHtml.ToString());
        }

        /// <summary>
        /// 根据对象创建下拉菜单
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="html"></param>
        /// <param name="list"></param>
        /// <param name="defText"></param>
        /// <param name="defVal"></param>
        /// <param name="name"></param>
        /// <param name="isAll"></param>
        /// <param name="selVal"></param>
        /// <returns></returns>
        public static MvcHtmlString DrpDownByListT<T>(this HtmlHelper html, List<T> list, string defText, string defVal, string name = "SelStatus", bool isAll = true, object selVal = null)
            where T : class, new()
        {
            var strHtml = new StringBuilder(string.Empty);
            // Unlike the other selects, the CSS class here is fixed to form-control.
            strHtml.AppendFormat("<select class='form-control' name='{0}'>", name);
            if (isAll)
                strHtml.AppendFormat("<option value='{0}'>{1}</option>", "-1", "==全部==");
            // defText and defVal name public properties read by reflection, and a name that does
            // not exist makes GetProperty return null, so the GetValue call then throws.
            foreach (T t in list)
            {
                Type ty = t.GetType();
                object oText = ty.GetProperty(defText).GetValue(t, null);
                object oVal = ty.GetProperty(defVal).GetValue(t, null);
                // The value property must hold a boxed int because of the (int) cast. Selection
                // compares strings, and a null selVal becomes "-1": with selVal 3 the item whose
                // value is 3 is selected, and with selVal null only an item whose value is -1
                // would be.
                strHtml.AppendFormat("<option value='{0}' {2}>{1}</option>", (int)oVal, HttpUtility.HtmlEncode(oText), (selVal ?? "-1").ToString() == oVal.ToString() ? "selected='selected'" : "");
            }
            strHtml.Append("</select>");
            return MvcHtmlString.Create(strHtml.ToString());
        }

        /// <summary>
        /// 根据对象创建radio菜单
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="html"></param>
        /// <param name="list"></param>
        /// <param name="defText"></param>
        /// <param name="defVal"></param>
        /// <param name="name"></param>
        /// <param name="isSameName"></param>
        /// <param name="rdVal"></param>
        /// <returns></returns>
        public static MvcHtmlString RadioByListT<T>(this HtmlHelper html, List<T> list, string defText, string defVal, string name = "RadStatus", bool isSameName = true, object rdVal = null)
            where T : class, new()
        {
            var strHtml = new StringBuilder(string.Empty);
            // Each item gives one labelled radio and no wrapping element is emitted, so an empty
            // list yields an empty string.
            foreach (T t in list)
            {
                Type ty = t.GetType();
                object oText = ty.GetProperty(defText).GetValue(t, null);
                object oVal = ty.GetProperty(defVal).GetValue(t, null);
                // With isSameName the radios share one name and form a single group; otherwise
                // each gets the name plus its own value, such as RadStatus1 and RadStatus2, so
                // each can be set on its own. A null rdVal leaves every radio unchecked; otherwise
                // the item whose value as a string equals rdVal.ToString() is checked.
                strHtml.AppendFormat("<label><input name=\"{0}\" type=\"radio\" value=\"{1}\" {3} />{2}</label> ", isSameName ? name : name + HttpUtility.HtmlEncode(oVal), HttpUtility.HtmlEncode(oVal), HttpUtility.HtmlEncode(oText),
                    rdVal == null ? "" : rdVal.ToString() == Convert.ToString(oVal) ? "checked=\"checked\"" : "");
            }
            return MvcHtmlString.Create(strHtml.ToString());
        }

        /// <summary>
        /// 创建radio菜单结构
        /// </summary>
        /// <param name="html"></param>
        /// <param name="list"></param>
        /// <param name="name"></param>
        /// <param name="rdDefVal"></param>
        /// <param name="isEnable"></param>
        /// <param name="nLoop"></param>
        /// <returns></returns>
        public static MvcHtmlString RadioMenuByList(this HtmlHelper html, List<MoMenu> list, string name = "RadStatus", int rdDefVal = -1, bool isEnable = true, int nLoop = 0)
        {
            var strHtml = new StringBuilder(string.Empty);
            // nLoop counts nesting depth below items that are not marked: the top level (0) is
            // shown and deeper levels get display:none.
            strHtml.AppendFormat("<ul class='divmenu' style=\"list-style:none;{0}\">", nLoop <= 0 ? "display:block" : "display:none");
            bool isSelected;
            foreach (MoMenu moMenu in list)
            {
                // The item whose Id equals rdDefVal is marked, not checked: it is disabled, tagged
                // data-checked and its label coloured red, so it cannot be picked.
                isSelected = rdDefVal == moMenu.Id;
                strHtml.Append("<li>");
                // The bold suffix shows the child count, such as [3] for three children, and a
                // null or empty child list shows nothing.
                strHtml.AppendFormat("<input id=\"{0}{1}\" name=\"{0}\" type=\"radio\" value=\"{1}\" {3} {4}/><label {6}>{2}<b>{5}</b></label>",
                    name, moMenu.Id, HttpUtility.HtmlEncode(moMenu.Name),
                    isSelected ? " disabled=\"disabled\" data-checked=\"checked\"" : "",
                    isEnable ? "" : "disabled=\"disabled\"",
                    moMenu.ListMenu == null ? "" : moMenu.ListMenu.Count > 0 ? string.Format("[{0}]", moMenu.ListMenu.Count) : "",
                    isSelected ? "style=\"color:red\"" : "");
                // A null child list closes the item at once, while an empty list reaches the same
                // closing tag below without recursing.
                if (moMenu.ListMenu == null)
                {
                    strHtml.Append("</li>");
                    continue;
                }
                // Children of the marked item are all rendered disabled and their ul restarts at
                // nLoop 0, so it is shown. Children of other items inherit isEnable and go one
                // level deeper, so they are hidden. For example, rdDefVal 5 with item 5 holding
                // children 6 and 7 renders 6 and 7 visible but disabled.
                if (moMenu.ListMenu.Count > 0)
                    //递归创建菜单
                    strHtml.Append(RadioMenuByList(html, moMenu.ListMenu, name, rdDefVal, !isSelected ? isEnable : false, !isSelected ? nLoop + 1 : 0));

                strHtml.Append("</li>");
            }
            strHtml.Append("</ul>");
            return MvcHtmlString.Create(strHtml.ToString());
        }

        /// <summary>
        /// 角色菜单
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="TT"></typeparam>
        /// <param name="html"></param>
        /// <param name="orgList"></param>
        /// <param name="orgFiledVal"></param>
        /// <param name="orgFiledText"></param>
        /// <param name="destList"></param>
        /// <param name="destFiled"></param>
        /// <param name="sClass"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static MvcHtmlString CheckBoxRoleByList<T, TT>
            (this HtmlHelper html, IEnumerable<T> orgList, string orgFiledVal, string orgFiledText, IEnumerable<TT> destList = null, string destFiled = "", string sClass = "", string name = "cbAll")
            where T : class, new() where TT : class, new()
        {
            var strHtml = new StringBuilder(string.Empty);
            // An empty orgList returns an empty string without the wrapping div. Count()
            // enumerates the sequence once before the loop enumerates it again.
            if (orgList.Count() <= 0)
                return MvcHtmlString.Create(string.Empty);
            strHtml.AppendFormat("<div class=\"{0}\">", sClass);
            foreach (T o in orgList)
            {
                Type ty = o.GetType();
                object oVal = ty.GetProperty(orgFiledVal).GetValue(o, null);
                object oText = ty.GetProperty(orgFiledText).GetValue(o, null);

                bool isChecked = false;
                // A null destList leaves every box unchecked.
                if (destList != null)
                {
                    foreach (TT dest in destList)
                    {
                        Type destType = dest.GetType();
                        object destVal = destType.GetProperty(destFiled).GetValue(dest, null);
                        // Matching is case-insensitive on the string forms, so an org value "abc"
                        // matches a dest value "ABC". The inner scan stops at the first match, and
                        // the cost grows with the product of the two list sizes.
                        if (oVal.ToString().ToUpper().Equals(destVal.ToString().ToUpper()))
                        {
                            isChecked = true;
                            break;
                        }
                    }
                }
                // Every checkbox shares the one name, so the form posts all checked values under
                // it.
                strHtml.AppendFormat("<label><input type='checkbox' name='{0}' value='{1}' {3} />{2}</label>",
                    name, HttpUtility.HtmlEncode(oVal), HttpUtility.HtmlEncode(oText), isChecked ? "checked='checked'" : "");

            }
            strHtml.Append("</div>");
            return MvcHtmlString.Create(strHtml.ToString());
        }


        /// <summary>
        /// 创建菜单结构
        /// </summary>
        /// <param name="html"></param>
        /// <param name="list"></param>
        /// <param name="name"></param>
        /// <param name="checkList"></param>
        /// <param name="defValFiled"></param>
        /// <param name="isEnable"></param>
        /// <param name="nLoop"></param>
        /// <returns></returns>
        public static MvcHtmlString CheckBoxMenuByList<T>(this HtmlHelper html, List<MoMenu> list, string name = "RadStatus",
           IEnumerable<T> checkList = null, string defValFiled = "Id", bool isEnable = true, int nLoop = 0)
            where T : class, new()
        {
            var strHtml = new StringBuilder(string.Empty);
            // The visibility rule is the same as in RadioMenuByList: the top level is shown, and
            // nested lists are hidden unless their parent is checked.
            strHtml.AppendFormat("<ul class='divmenu' style=\"list-style:none;{0}\">", nLoop <= 0 ? "display:block" : "display:none");
            foreach (MoMenu moMenu in list)
            {
                bool doChecked = false;
                // checkList items are compared against the menu Id as strings, through the
                // property named by defValFiled (Id by default). The loop stops on the first
                // match, and doChecked stays false when nothing matches or the list is null or
                // empty.
                if (checkList != null)
                {
                    foreach (T t in checkList)
                    {
                        Type ty = t.GetType();
                        object oVal = ty.GetProperty(defValFiled).GetValue(t, null);

                        doChecked = oVal.ToString().Equals(moMenu.Id.ToString());
                        if (doChecked)
                            break;
                    }
                }

                strHtml.Append("<li>");
                strHtml.AppendFormat("<input id=\"{0}{1}\" name=\"{0}\" type=\"checkbox\" value=\"{1}\" {3} {4}/><label>{2}<b>{5}</b></label>",
                    name, moMenu.Id, HttpUtility.HtmlEncode(moMenu.Name),
                    doChecked ? "checked=\"checked\"" : "",
                    isEnable ? "" : "disabled=\"disabled\"",
                    moMenu.ListMenu == null ? "" : moMenu.ListMenu.Count > 0 ? string.Format("[{0}]", moMenu.ListMenu.Count) : "");
                if (moMenu.ListMenu == null)
                {
                    strHtml.Append("</li>");
                    continue;
                }
                // Children of a checked item start again at nLoop 0, so their list is shown;
                // others go one level deeper and are hidden. Unlike the radio tree, isEnable
                // passes through unchanged, and checking a parent does not check its children.
                if (moMenu.ListMenu.Count > 0)
                    strHtml.Append(CheckBoxMenuByList<T>(html, moMenu.ListMenu, name, checkList, defValFiled, isEnable, !doChecked ? nLoop + 1 : 0));

                strHtml.Append("</li>");
            }
            strHtml.Append("</ul>");
            return MvcHtmlString.Create(strHtml.ToString());
        }



        /// <summary>
        /// 根据枚举类型的值得到Name 比如State在ty枚举中转化为SysState
        /// </summary>
        /// <param name="ty"></param>
        /// <param name="val"></param>
        /// <returns></returns>
        public static MvcHtmlString NameByEnumVal(this HtmlHelper html, Type ty, object val)
        {
            var strHtml = new StringBuilder(string.Empty);
            // Any failure, such as a value that is not numeric or lies outside the Int16 range, is
            // swallowed and an empty string is returned.
            try
            {
                // The value is converted to a 16-bit integer and parsed as a number, so Enum.Parse
                // returns the member with that value and Append writes its name. A number the enum
                // does not define is written as the number itself.
                strHtml.Append(Enum.Parse(ty, Convert.ToInt16(val).ToString()));
            }
            catch (Exception)
            {
            }
            return MvcHtmlString.Create(strHtml.ToString());
        }

    }
}
