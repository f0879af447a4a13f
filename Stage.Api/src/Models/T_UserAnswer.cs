using System;
using System.Web;

namespace Stage.Api.Models
{
    /// <summary>
    /// One participant's answer content. It is tied both to a submission and to a per-question
    /// response record.
    /// </summary>
    public class T_UserAnswer
    {
        #region Attribute
        /// <summary>
        /// Primary Key,Set as PK of T_UserAnswer in the database.,
        /// </summary>
        private int _id;

        /// <summary>
        /// Set as not null of T_UserAnswer in the database.,
        /// </summary>
        private int _userId;

        /// <summary>
        /// Set as not null of T_UserAnswer in the database.,
        /// </summary>
        private int _userQuId;

        /// <summary>
        /// Set as  of T_UserAnswer in the database.,
        /// </summary>
        private string _ansContent;

        /// <summary>
        /// External Key History of T_UserQuestion
        /// </summary>
        private T_UserQuestion _t_userquestion;

        /// <summary>
        /// External Key History of T_UserSubject
        /// </summary>
        private T_UserSubject _t_usersubject;

        #endregion

        #region Properties


        /// <summary>
        /// Primary Key,
        /// </summary>
        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }


        /// <summary>
        /// Foreign key of the owning submission. T_UserSubject's key is also named UserId.
        /// </summary>
        public int UserId
        {
            get { return _userId; }
            set { _userId = value; }
        }


        public int UserQuId
        {
            get { return _userQuId; }
            set { _userQuId = value; }
        }


        /// <summary>
        /// Held as text, not as a key into T_Answer. It may be null.
        /// </summary>
        public string AnsContent
        {
            get { return _ansContent; }
            set { _ansContent = value; }
        }



        /// <summary>
        /// parent T_UserQuestion.T_UserAnswerCollection[]
        /// </summary>
        public virtual T_UserQuestion T_UserQuestion
        {
            get { return _t_userquestion; }
            set { _t_userquestion = value; }
        }


        /// <summary>
        /// Keep this and T_UserQuestion on the same submission, because the answer is reachable
        /// from both sides.
        /// </summary>
        public virtual T_UserSubject T_UserSubject
        {
            get { return _t_usersubject; }
            set { _t_usersubject = value; }
        }

        #endregion
    }
}
