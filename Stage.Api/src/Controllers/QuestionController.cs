/*
 * An MVC controller for the questions under a subject owned by the signed-in user, covering
 * listing, details, create, edit, soft delete and per-question chart data. Each action that takes
 * an id first checks ownership, either by matching the question's or subject's OperatorId to
 * _userData.Id or by reaching questions only through an owned subject, and answers 400 for a
 * missing id or 404 for a row that is absent or not owned. All actions share one database context,
 * which is released when the controller is disposed.
 */
using Stage.Api.Extend;
using Stage.Api.Models;
using Stage.Model;
using System;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;


namespace Stage.Api.Controllers
{
    public class QuestionController : BaseController
    {

        /// <summary>
        /// One context per controller instance; actions track entities through it, and Dispose
        /// releases it.
        /// </summary>
        private ZalteToQuestion db = new ZalteToQuestion();

     

        /// <summary>
        /// Returns null when no subject has this SubId or when it belongs to another operator, and
        /// callers turn null into 404. SingleOrDefaultAsync throws if more than one row matches.
        /// </summary>
        private async Task<T_Subject> GetSubjectById(int? subId)
        {
            return await db.T_Subject.SingleOrDefaultAsync(b => b.OperatorId == _userData.Id && b.SubId == subId);
        }
        /// <summary>
        /// 查询题目
        /// </summary>
        /// <returns></returns>
        public async Task<ActionResult> Index(int? subId)
        {
            if (subId == null)
            {
                return new HttpStatusCodeResult(HttpStatusCode.BadRequest);
            }
            //获取试卷
            T_Subject t_Subject =await GetSubjectById(subId);
            if (t_Subject == null)
            {
                return HttpNotFound();
            }

            ViewBag.Subject = t_Subject;
            // Questions need no owner filter of their own because the subject was already checked.
            // Soft-deleted rows are hidden, and ordering by OperateTime means an edited question
            // moves to the end of the list.
            var t_Questions = db.T_Question.Where(b => b.SubId == subId).Where(t => t.Status != (int)MoEnumHelper.EmStatusExtend.删除).Include(t => t.T_Subject).OrderBy(b => b.OperateTime);
            return View(await t_Questions.ToListAsync());
        }

        // GET: T_Question/Details/5
        public async Task<ActionResult> Details(int? id)
        {
            if (id == null)
            {
                return new HttpStatusCodeResult(HttpStatusCode.BadRequest);
            }
            T_Question t_Question = await db.T_Question.SingleOrDefaultAsync(b => b.OperatorId == _userData.Id && b.QuId == id);
            if (t_Question == null)
            {
                return HttpNotFound();
            }
            return View(t_Question);
        }

        // GET: T_Question/Create
        public async Task<ActionResult> Create(int? subId)
        {
            if (subId == null)
            {
                return new HttpStatusCodeResult(HttpStatusCode.BadRequest);
            }
            T_Subject t_Subject = await GetSubjectById(subId);
            if (t_Subject == null)
            {
                return HttpNotFound();
            }

            // The new question gets both the key and the navigation property so the Create view
            // can show subject details before anything is saved.
            T_Question t_Question = new T_Question()
            {
                SubId = t_Subject.SubId,
                T_Subject = t_Subject
            };
            return View(t_Question);
        }

        // POST: T_Question/Create
        // 为了防止“过多发布”攻击，请启用要绑定到的特定属性，有关 
        // 详细信息，请参阅 https://go.microsoft.com/fwlink/?LinkId=317598。
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<ActionResult> Create([Bind(Include = "QuId,SubId,Title,Ntype,Status,IsRequire,Score")] T_Question t_question)
        {
            if (ModelState.IsValid)
            {
                // SubId comes from the posted form, so subject ownership is checked again here
                // rather than trusting the GET step.
                if (await GetSubjectById(t_question.SubId) == null)
                {
                    return HttpNotFound();
                }
                // CreateTime and OperateTime share one timestamp. Sort is forced to 0 because it
                // is not in the Bind list.
                var date = DateTime.Now;
                t_question.CreateTime = date;
                t_question.OperateTime = date;
                t_question.Operator = _userData.UserName;
                t_question.OperatorId = _userData.Id;
                t_question.Sort = 0;
                db.T_Question.Add(t_question);
                await db.SaveChangesAsync();
                return RedirectToAction("Index", new { subId = t_question.SubId });
            }
            // The posted model has no T_Subject, so it is loaded again for the redisplayed view.
            T_Subject t_Subject =await GetSubjectById(t_question.SubId);
            if (t_Subject == null)
            {
                return HttpNotFound();
            }
            t_question.T_Subject = t_Subject;
            return View(t_question);
        }

        // GET: T_Question/Edit/5
        public async Task<ActionResult> Edit(int? id)
        {
            if (id == null)
            {
                return new HttpStatusCodeResult(HttpStatusCode.BadRequest);
            }
            T_Question t_Question = await(db.T_Question).SingleOrDefaultAsync(b => b.OperatorId == _userData.Id && b.QuId == id);
            if (t_Question == null)
            {
                return HttpNotFound();
            }

            return View(t_Question);
        }

       //POST: T_Question/Edit/5
        //为了防止“过多发布”攻击，请启用要绑定到的特定属性，有关 
        //详细信息，请参阅 https://go.microsoft.com/fwlink/?LinkId=317598。
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<ActionResult> Edit([Bind(Include = "QuId,SubId,Title,Ntype,Status,IsRequire,Sort,CreateTime,Score")] T_Question t_question)
        {
            if (ModelState.IsValid)
            {
                // AnyAsync checks ownership without loading and tracking the row. Loading it would
                // leave a tracked entity with the same key, and attaching the posted one below
                // would then fail.
                bool owned = await db.T_Question.AnyAsync(b => b.OperatorId == _userData.Id && b.QuId == t_question.QuId);
                if (!owned || await GetSubjectById(t_question.SubId) == null)
                {
                    return HttpNotFound();
                }
                var date = DateTime.Now;
                t_question.OperateTime = date;
                t_question.Operator = _userData.UserName;
                t_question.OperatorId  = _userData.Id;
                // Marking the detached posted entity Modified writes its columns as posted, so
                // CreateTime and Sort come from the form fields named in the Bind list.
                db.Entry(t_question).State = EntityState.Modified;
                await db.SaveChangesAsync();
                return RedirectToAction("Index", new { subId = t_question.SubId });
            }

            // The view is redisplayed with the posted values and the model-state errors.
            return View(t_question);
        }

        // GET: T_Question/Delete/5
        public async Task<ActionResult> Delete(int? id)
        {
            if (id == null)
            {
                return new HttpStatusCodeResult(HttpStatusCode.BadRequest);
            }
            T_Question t_Question = await db.T_Question.SingleOrDefaultAsync(b => b.OperatorId == _userData.Id && b.QuId == id);
            if (t_Question == null)
            {
                return HttpNotFound();
            }
            return View(t_Question);
        }

        // POST: T_Question/Delete/5
        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public async Task<ActionResult> DeleteConfirmed(int id)
        {
            // The id is checked against the owner as well as the key, so a posted id for another
            // user's question returns 404.
            T_Question t_Question = await db.T_Question.SingleOrDefaultAsync(b => b.OperatorId == _userData.Id && b.QuId == id);
            if (t_Question == null)
            {
                return HttpNotFound();
            }
            t_Question.Operator = _userData.UserName;
            t_Question.OperatorId = _userData.Id;
            // This is a soft delete: the row stays but is filtered out of Index and
            // QuestionChartsData by Status. Because the entity is tracked, SaveChangesAsync writes
            // only these changes.
            t_Question.Status = (int)MoEnumHelper.EmStatusExtend.删除;
            await db.SaveChangesAsync();

            return RedirectToAction("Index", new { subId = t_Question.SubId });
        }

        /// <summary>
        /// Only the subject is loaded and checked here; the view gets its chart values from
        /// QuestionChartsData.
        /// </summary>
        public ActionResult QuestionCharts(int? subId)
        {
            if (subId == null)
            {
                return new HttpStatusCodeResult(HttpStatusCode.BadRequest);
            }

            //获取试卷
            T_Subject t_Subject = db.T_Subject.SingleOrDefault(b => b.OperatorId == _userData.Id && b.SubId == subId);
            if (t_Subject == null)
            {
                return HttpNotFound();
            }

            return View(t_Subject);
        }

        [HttpGet]
        public JsonResult QuestionChartsData(int? subId)
        {
            // The failure message is the default, so a null subId returns it unchanged with IsOk
            // left at its default.
            var data = new Com.Extend.StageModel.MoData() { Msg = "获取数据失败！" };
            if (subId == null)
            {
                return Json(data, JsonRequestBehavior.AllowGet);
            }
            // Converting to a plain int lets the query compare a non-nullable value; subId is
            // known to be non-null at this point.
            var subIdVal = Convert.ToInt32(subId);
            // Ownership is checked through the subject's OperatorId, so another user's SubId
            // yields an empty list rather than an error.
            var t_Questions = db.T_Question.Where(q => q.SubId == subIdVal&&q.Status != (int)MoEnumHelper.EmStatusExtend.删除&&q.T_Subject.OperatorId == _userData.Id);
            // The projection is a deferred query whose count is a subquery over T_UserQuestion.
            // For example, a question with 3 matching T_UserQuestion rows yields count 3.
            data.Data = t_Questions.Select(q => new { nType = q.Ntype, quId = q.QuId, title = q.Title, count = db.T_UserQuestion.Where(userQuestion => userQuestion.QuId == q.QuId).Count() });
            data.IsOk = true;
            data.Msg = "获取数据成功";
            return Json(data, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Disposing the context only on the managed path follows the standard Dispose(bool)
        /// pattern before the base controller cleans up.
        /// </summary>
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
