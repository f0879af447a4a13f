/*
 * Handles one questionnaire: the GET action shows an enabled subject, and the POST action reads
 * its form fields, builds a submission record with one question-and-answer pair for each answered
 * enabled question, and saves them all in one SaveChanges call. Keys for new rows come from
 * GetAutoKeyByTableName, which draws from a counter table through a separate context before the
 * main save. The POST always answers with a MoData JSON object whose Msg explains the result, and
 * IsOk is set only after a positive save count.
 */
using System.Linq;
using System.Web.Mvc;
using Stage.Api.Models;
using Stage.Com.Extend;
using Stage.Model;
using static Stage.Com.Extend.StageModel;
using System;

namespace Stage.Api.Controllers
{
    public class WenJuanController : Controller
    {
        /// <summary>
        /// The context is shared by both actions of the controller instance and is released in
        /// Dispose.
        /// </summary>
        ZalteToQuestion db = new ZalteToQuestion();

        //
        // GET: /WenJuan/

        public ActionResult WenJuan(int? id, string username = null)
        {
            if (!id.HasValue) return Redirect("/error?msg=没有您想找的东西");

            var subject = db.T_Subject.SingleOrDefault(b => b.SubId == id && b.Status == (int)StageEnumHelper.ComStatus.启用);

            if (subject == null)
                return Redirect("/error");

            // Sets CreateTime to the time the page is served; this action never calls SaveChanges,
            // so the change stays in memory for the view only.
            subject.CreateTime = System.DateTime.Now;
            return View(subject);
        }

        [HttpPost]

        public JsonResult WenJuan()
        {
            var data = new MoData();
            try
            {
                var val = Request.Params;

                // A missing or blank SubId becomes 0; a non-numeric one makes Convert.ToInt32
                // throw, which lands in the outer catch with the generic error message.
                var subId = string.IsNullOrWhiteSpace(val["SubId"]) ? 0 : Convert.ToInt32(val["SubId"]);
                var subject = db.T_Subject.SingleOrDefault(b => b.SubId == subId && b.Status == (int)StageEnumHelper.ComStatus.启用);

                if (subject == null)
                {
                    data.Msg = "穿越了，没找到你填写的问卷";
                    return Json(data);
                }

                //2.保存填写表
                long uId = GetAutoKeyByTableName<T_UserSubject>();
                var userSubject = new T_UserSubject();
                // The counter has already been committed by its own context here, so this key
                // stays used even if the later save fails.
                userSubject.UserId = Convert.ToInt32(uId);
                userSubject.Ip = Request.UserHostAddress;
                userSubject.NickName = string.IsNullOrWhiteSpace(val["NickName"]) ? "匿名" : val["NickName"];
                userSubject.Phone = string.IsNullOrWhiteSpace(val["Phone"]) ? "" : val["Phone"];
                userSubject.Email = string.IsNullOrWhiteSpace(val["Email"]) ? "" : val["Email"];
                userSubject.SubId = subId;
                var createtime = val["CreateTime"];
                if (!string.IsNullOrWhiteSpace(createtime))
                {
                    // Elapsed minutes are truncated: a posted 10:00 and a current 10:25:40 give
                    // 25.67, cast to 25. A future time clamps to 0, and an unparseable value
                    // throws into the outer catch.
                    var minite = (int)(System.DateTime.Now - Convert.ToDateTime(createtime)).TotalMinutes;
                    userSubject.UseMinute = minite >= 0 ? minite : 0;
                }
                userSubject.CreateTime = System.DateTime.Now;


                //3.保存问卷与答案填写
                var save = 0;
                try
                {
                    foreach (var question in subject.T_Question.Where(b => b.Status == (int)StageEnumHelper.ComStatus.启用))
                    {
                        var userQuestion = new T_UserQuestion();
                        userQuestion.UserId = userSubject.UserId;
                        // A key is drawn for every enabled question, before the code knows whether
                        // that question was answered.
                        var um = GetAutoKeyByTableName<T_UserQuestion>();
                        userQuestion.UserQuId = Convert.ToInt32(um);

                        var userAnswer = new T_UserAnswer();
                        userAnswer.UserId = userSubject.UserId;

                        var name = string.Empty;
                        if (question.Ntype == (int)MoEnumHelper.EmQuestionType.单选)
                        {
                            name = string.Format("rd_{0}", question.QuId);
                            var result = val[name];
                            // A missing field or a non-integer value skips the question, so it
                            // adds no rows.
                            if (result == null) continue;
                            var val_num = 0;
                            if (!int.TryParse(result, out val_num)) continue;
                            // The id must belong to one of the question's answers, of any status,
                            // and is stored with a trailing comma, e.g. "7,", in the same format
                            // as multiple choice.
                            if (question.T_Answer.Any(b => b.AnsId == val_num))
                            {
                                userAnswer.AnsContent = val_num + ",";
                                userAnswer.UserQuId = userQuestion.UserQuId;
                                userQuestion.QuId = question.QuId;
                            }
                        }
                        else if (question.Ntype == (int)MoEnumHelper.EmQuestionType.多选)
                        {
                            name = string.Format("cb_{0}", question.QuId);
                            var result = val[name];
                            if (result == null) continue;
                            // Empty entries are dropped, so "3,,5" gives 3 and 5, and if both are
                            // enabled answers the content becomes "3,5,". A non-numeric entry
                            // throws at Convert.ToInt32, which the inner catch logs, leaving save
                            // at 0.
                            var checkboxs = result.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                            // Unlike single choice, only enabled answers are accepted here.
                            var sqlList = question.T_Answer.Where(b => b.Status == (int)StageEnumHelper.ComStatus.启用);
                            foreach (var item in checkboxs)
                            {
                                var val_num = Convert.ToInt32(item);
                                if (sqlList.Any(b => b.AnsId.Equals(val_num)))
                                {
                                    userAnswer.AnsContent += val_num + ",";
                                }
                            }

                            if (!string.IsNullOrWhiteSpace(userAnswer.AnsContent))
                            {
                                userAnswer.UserQuId = userQuestion.UserQuId;
                                userQuestion.QuId = question.QuId;
                            }
                        }
                        else if (question.Ntype == (int)MoEnumHelper.EmQuestionType.文本)
                        {
                            name = string.Format("txt_{0}", question.QuId);
                            var result = val[name];
                            if (result == null) continue;
                            if (string.IsNullOrWhiteSpace(result)) continue;
                            userAnswer.UserQuId = userQuestion.UserQuId;
                            userAnswer.AnsContent = result.Trim();
                            userQuestion.QuId = question.QuId;
                        }
                        // QuId is set only in a branch that found a valid answer, so this check
                        // keeps unanswered or unknown-type questions out of the save.
                        if (userQuestion.QuId > 0 && !string.IsNullOrWhiteSpace(userAnswer.AnsContent))
                        {
                            db.T_UserAnswer.Add(userAnswer);
                            db.T_UserQuestion.Add(userQuestion);
                        }
                    }

                    db.T_UserSubject.Add(userSubject);
                    // The count includes the T_UserSubject row, so a submission with no answers
                    // still counts as saved.
                    save = db.SaveChanges();
                }
                catch (Exception ex)
                {
                    Com.Extend.StageClass._WriteLog(ex.ToString());
                }

                // Save stays 0 when the inner catch ran, which turns every failure inside the
                // answer loop into this retry message.
                if (save <= 0)
                {
                    data.Msg = "保存信息失败，重新填写下吧";
                    return Json(data);
                }

                data.Msg = "保存成功，谢谢您的支持！";
                data.IsOk = true;
                return Json(data);
            }
            catch (Exception ex)
            {
                Com.Extend.StageClass._WriteLog(ex.ToString());
                data.Msg = "外太空来的数据吧，我们找不到了，稍后重试吧";
            }

            return Json(data);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposes only the shared context; each key lookup disposes its own.
                db.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Takes the next key from T_Autokey for the table named after T, e.g. T_UserQuestion. It
        /// uses its own context, so the increment is committed at once, apart from the main
        /// SaveChanges. It returns the stored value and then raises it by one, in one transaction
        /// that holds the database's write lock, so two submissions never get the same key. It
        /// throws if the table has no row.
        /// </summary>
        private long GetAutoKeyByTableName<T>(string tableName = null) where T : class, new()
        {
            // Defaults the counter name to the entity type name, so a T_Autokey row must exist
            // with that exact name.
            tableName = tableName ?? typeof(T).Name;
            long keyId = 0;
            using (var db = new ZalteToQuestion())
            using (var transaction = db.Database.BeginTransaction())
            {
                // SingleOrDefault also throws if more than one row has the name.
                var auto = db.T_Autokey.Where(b => b.TbName.Equals(tableName)).SingleOrDefault();
                if (auto == null)
                {
                    throw new Exception("获取分布key失败！");
                }
                keyId = auto.KeyId;
                auto.KeyId += 1;
                db.SaveChanges();
                transaction.Commit();

            }
            return keyId;
        }

    }
}
