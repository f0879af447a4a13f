using System;
using System.Collections.Generic;
using System.Web;

namespace Stage.Api.Models
{
    /// <summary>
    /// A subject, such as one exam or survey. It owns its questions and the participants'
    /// submissions for it.
    /// </summary>
    public class T_Subject
    {
        #region BaseMethod
        public T_Subject()
        {
            // Child collections start empty so questions and submissions can be added straight
            // away. The setters below can still replace them.
            this.T_Question = new HashSet<T_Question>();
            this.T_UserSubject = new HashSet<T_UserSubject>();
        }

        #endregion


        #region Attribute
        /// <summary>
        /// Primary Key,Set as PK of T_Subject in the database.,
        /// </summary>
        private int _subId;

        /// <summary>
        /// Set as not null of T_Subject in the database.,
        /// </summary>
        private string _subName;

        /// <summary>
        /// Set as  of T_Subject in the database.,
        /// </summary>
        private string _subDes;

        /// <summary>
        /// Set as  of T_Subject in the database.,
        /// </summary>
        private string _operator;

        /// <summary>
        /// Set as  of T_Subject in the database.,
        /// </summary>
        private int _operatorId;

        /// <summary>
        /// Set as  of T_Subject in the database.,
        /// </summary>
        private DateTime _operateTime;

        /// <summary>
        /// Set as  of T_Subject in the database.,
        /// </summary>
        private DateTime _createTime;

        /// <summary>
        /// Set as  of T_Subject in the database.,
        /// </summary>
        private int _status;

        /// <summary>
        /// External Key History of T_Question
        /// </summary>
        private ICollection<T_Question> _t_question;

        /// <summary>
        /// External Key History of T_UserSubject
        /// </summary>
        private ICollection<T_UserSubject> _t_usersubject;

        #endregion

        #region Properties


        /// <summary>
        /// Primary Key,
        /// </summary>
        public int SubId
        {
            get { return _subId; }
            set { _subId = value; }
        }


        public string SubName
        {
            get { return _subName; }
            set { _subName = value; }
        }


        /// <summary>
        /// The description. Unlike SubName it is not marked not null, so expect null.
        /// </summary>
        public string SubDes
        {
            get { return _subDes; }
            set { _subDes = value; }
        }


        public string Operator
        {
            get { return _operator; }
            set { _operator = value; }
        }


        public int OperatorId
        {
            get { return _operatorId; }
            set { _operatorId = value; }
        }


        public DateTime OperateTime
        {
            get { return _operateTime; }
            set { _operateTime = value; }
        }


        public DateTime CreateTime
        {
            get { return _createTime; }
            set { _createTime = value; }
        }


        /// <summary>
        /// Stored as a plain int. This class defines no named values for it.
        /// </summary>
        public int Status
        {
            get { return _status; }
            set { _status = value; }
        }



        /// <summary>
        /// Child T_Question collection
        /// </summary>
        public virtual ICollection<T_Question> T_Question
        {
            // Virtual so Entity Framework can substitute a proxy that loads the questions on first
            // access.
            get { return _t_question; }
            set { _t_question = value; }
        }

        /// <summary>
        /// Child T_UserSubject collection
        /// </summary>
        public virtual ICollection<T_UserSubject> T_UserSubject
        {
            // Every participant submission made against this subject, linked back through
            // T_UserSubject.SubId.
            get { return _t_usersubject; }
            set { _t_usersubject = value; }
        }
        #endregion
    }
}
