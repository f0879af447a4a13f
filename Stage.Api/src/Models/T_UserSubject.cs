using System;
using System.Collections.Generic;
using System.Web;

namespace Stage.Api.Models
{
    /// <summary>
    /// One participant's submission for a subject, with contact details, time used and the answers
    /// given.
    /// </summary>
    public class T_UserSubject
    {
        #region BaseMethod
        public T_UserSubject()
        {
            // Both collections start empty so answers and question records can be added before the
            // first save.
            this.T_UserAnswer = new HashSet<T_UserAnswer>();
            this.T_UserQuestion = new HashSet<T_UserQuestion>();
        }

        #endregion


        #region Attribute
        /// <summary>
        /// ,Primary Key
        /// </summary>
        private int _userId;

        /// <summary>
        /// Set as  of T_UserSubject in the database.,
        /// </summary>
        private string _nickName;

        /// <summary>
        /// Set as  of T_UserSubject in the database.,
        /// </summary>
        private string _phone;

        /// <summary>
        /// Set as  of T_UserSubject in the database.,
        /// </summary>
        private string _email;

        /// <summary>
        /// Set as  of T_UserSubject in the database.,
        /// </summary>
        private string _ip;

        /// <summary>
        /// Set as not null of T_UserSubject in the database.,
        /// </summary>
        private int _subId;

        /// <summary>
        /// Set as not null of T_UserSubject in the database.,
        /// </summary>
        private int _useMinute;

        /// <summary>
        /// Set as  of T_UserSubject in the database.,
        /// </summary>
        private DateTime _createTime;

        /// <summary>
        /// External Key of T_Subject
        /// </summary>
        private T_Subject _t_subject;

        /// <summary>
        /// External Key History of T_UserAnswer
        /// </summary>
        private ICollection<T_UserAnswer> _t_useranswer;

        /// <summary>
        /// External Key History of T_UserQuestion
        /// </summary>
        private ICollection<T_UserQuestion> _t_userquestion;

        #endregion

        #region Properties


        /// <summary>
        /// Primary Key,
        /// </summary>
        public int UserId
        {
            // This is the row's primary key, so it identifies the submission itself.
            // T_UserAnswer.UserId points back to it.
            get { return _userId; }
            set { _userId = value; }
        }


        public string NickName
        {
            get { return _nickName; }
            set { _nickName = value; }
        }


        /// <summary>
        /// Phone and Email are optional strings with no format check in this class.
        /// </summary>
        public string Phone
        {
            get { return _phone; }
            set { _phone = value; }
        }


        public string Email
        {
            get { return _email; }
            set { _email = value; }
        }


        /// <summary>
        /// Client address as text. Its format is whatever the caller stores.
        /// </summary>
        public string Ip
        {
            get { return _ip; }
            set { _ip = value; }
        }


        /// <summary>
        /// Foreign key of the subject taken. Keep it equal to T_Subject.SubId when both are set.
        /// </summary>
        public int SubId
        {
            get { return _subId; }
            set { _subId = value; }
        }


        /// <summary>
        /// Whole minutes as an int, so 90 seconds must become 1 or 2 before storing. It is zero
        /// when unset.
        /// </summary>
        public int UseMinute
        {
            get { return _useMinute; }
            set { _useMinute = value; }
        }


        public DateTime CreateTime
        {
            get { return _createTime; }
            set { _createTime = value; }
        }


        public virtual T_Subject T_Subject
        {
            get { return _t_subject; }
            set { _t_subject = value; }
        }

        /// <summary>
        /// Child T_UserAnswer collection
        /// </summary>
        public virtual ICollection<T_UserAnswer> T_UserAnswer
        {
            get { return _t_useranswer; }
            set { _t_useranswer = value; }
        }

        /// <summary>
        /// Child T_UserQuestion collection
        /// </summary>
        public virtual ICollection<T_UserQuestion> T_UserQuestion
        {
            get { return _t_userquestion; }
            set { _t_userquestion = value; }
        }
        #endregion
    }
}
