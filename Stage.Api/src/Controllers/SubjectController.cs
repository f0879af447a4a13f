/*
 * MVC controller for creating, listing, editing and soft-deleting subject records that belong to
 * the signed-in user. Every query filters on OperatorId matching the inherited _userData.Id, so a
 * user can only reach their own rows. The controller holds one database context for its lifetime,
 * and Dispose releases it. Deletion never removes a row: it sets Status to the 删除 value, and Index
 * leaves rows with that status out of both its count and its page.
 */
using System;
using System.Linq;
using System.Net;
using System.Web;
using System.Web.Mvc;
using Stage.Api.Models;
using Stage.Model;
using PagerExtend;
using Stage.Api.Extend;

namespace Stage.Api.Controllers
{
    /// <summary>
    /// 题库科目
    /// </summary>
    public class SubjectController : BaseController
    {
        /// <summary>
        /// One context per controller instance. Entities loaded here stay tracked until the context
        /// is released in Dispose.
        /// </summary>
        private ZalteToQuestion db = new ZalteToQuestion();


        // GET: /Subject/
        public ActionResult Index(int id = 1)
        {
            // The total uses the same filter as the page query below, so the pager's page count
            // matches the rows that can actually be listed.
            int count = db.T_Subject.Where(b => b.OperatorId == _userData.Id && b.Status != (int)MoEnumHelper.EmStatusExtend.删除).Count();
            HtmlHelperExtensions.MoPagerOption PagerOption = new HtmlHelperExtensions.MoPagerOption()
            {
                CurrentPage = id,
                PageSize = 30,
                Total = count,
                RouteUrl = "/Subject/Index"//查询的Url
            };
            ViewBag.PagerOption = PagerOption;
            // Newest first. The page number comes from the route id, for example id=3 with
            // PageSize 30 skips 60 rows and takes rows 61 to 90.
            var t_subjects = db.T_Subject.Where(b => b.OperatorId == _userData.Id && b.Status != (int)MoEnumHelper.EmStatusExtend.删除).OrderByDescending(b => b.CreateTime).Skip((PagerOption.CurrentPage - 1) * PagerOption.PageSize).Take(PagerOption.PageSize).ToList();

            return View(t_subjects);
        }

        // GET: /Subject/Details/5
        public ActionResult Details(int? id)
        {
            if (id == null)
            {
                return new HttpStatusCodeResult(HttpStatusCode.BadRequest);
            }
            // The owner filter makes another user's SubId give 404, not their data. Status is not
            // filtered, so a soft-deleted subject of this user is still found. SingleOrDefault
            // throws if more than one row matches.
            T_Subject t_subject = db.T_Subject.SingleOrDefault(b => b.OperatorId == _userData.Id && b.SubId == id);
            if (t_subject == null)
            {
                return HttpNotFound();
            }
            return View(t_subject);
        }

        // GET: /Subject/Create
        public ActionResult Create()
        {            
            return View();
        }

        // POST: /Subject/Create
        // 为了防止“过多发布”攻击，请启用要绑定到的特定属性，有关 
        // 更多的详细信息，请参阅 http://go.microsoft.com/fwlink/?LinkId=317598。
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Create([Bind(Include = "SubId,SubName,SubDes,Status")] T_Subject t_subject)
        {
            // Timestamps and owner are set on the server, not taken from the form, since the Bind
            // list leaves them out.
            if (ModelState.IsValid)
            {
                // Taking one clock value makes CreateTime and OperateTime identical on a new row.
                DateTime curTime = DateTime.Now;
                t_subject.CreateTime = curTime;
                t_subject.OperateTime = curTime;
                t_subject.OperatorId = _userData.Id;
                t_subject.Operator = _userData.UserName;
                db.T_Subject.Add(t_subject);
                db.SaveChanges();
                return RedirectToAction("Index");
            }

            return View(t_subject);
        }

        // GET: /Subject/Edit/5
        public ActionResult Edit(int? id)
        {
            if (id == null)
            {
                return new HttpStatusCodeResult(HttpStatusCode.BadRequest);
            }
            T_Subject t_subject = db.T_Subject.SingleOrDefault(b=>b.OperatorId==_userData.Id && b.SubId==id);
            if (t_subject == null)
            {
                return HttpNotFound();
            }
            return View(t_subject);
        }

        // POST: /Subject/Edit/5
        // 为了防止“过多发布”攻击，请启用要绑定到的特定属性，有关 
        // 更多的详细信息，请参阅 http://go.microsoft.com/fwlink/?LinkId=317598。
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Edit([Bind(Include = "SubId,SubName,SubDes,Status,CreateTime")] T_Subject t_subject)
        {
            if (ModelState.IsValid)
            {
                // Any runs a count-style query without loading an entity, so the context tracks no
                // second instance with the same key when the posted object is attached below. It
                // also stops a user from editing a SubId owned by someone else.
                if (!db.T_Subject.Any(b => b.OperatorId == _userData.Id && b.SubId == t_subject.SubId))
                {
                    return HttpNotFound();
                }
                DateTime curTime = DateTime.Now;
                t_subject.OperateTime = curTime;
                t_subject.OperatorId = _userData.Id;
                t_subject.Operator = _userData.UserName;
                // Marking the detached object Modified writes every mapped column. The values come
                // from the bound fields, CreateTime among them, and the stamps set just above.
                db.Entry(t_subject).State = System.Data.Entity.EntityState.Modified;
                db.SaveChanges();
                return RedirectToAction("Index");
            }
            return View(t_subject);
        }

        // GET: /Subject/Delete/5
        public ActionResult Delete(int? id)
        {
            if (id == null)
            {
                return new HttpStatusCodeResult(HttpStatusCode.BadRequest);
            }
            T_Subject t_subject = db.T_Subject.SingleOrDefault(b=>b.OperatorId==_userData.Id && b.SubId==id);
            if (t_subject == null)
            {
                return HttpNotFound();
            }
            return View(t_subject);
        }

        // POST: /Subject/Delete/5
        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteConfirmed(int id)
        {
            T_Subject t_subject = db.T_Subject.SingleOrDefault(b => b.OperatorId == _userData.Id && b.SubId == id);
            if (t_subject == null)
            {
                return HttpNotFound();
            }
            // Soft delete: the loaded entity is tracked, so changing Status and the operator
            // fields is enough for SaveChanges to issue an update.
            t_subject.Status = (int)MoEnumHelper.EmStatusExtend.删除;
            t_subject.OperatorId = _userData.Id;
            t_subject.Operator = _userData.UserName;
            db.SaveChanges();
            return RedirectToAction("Index");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                db.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
