using System;
using System.Collections.Generic;
using System.Web;

namespace Stage.Api.Models
{
    /// <summary>
    /// A question within a subject. It holds its answer options and the participants' response
    /// records for it.
    /// </summary>
    public class T_Question
    {
        #region BaseMethod
        public T_Question()
        {
            // Both collections start empty so callers can add to them without a null check.
            // T_Answer does not override Equals, so the set tells answers apart by reference: two
            // separate objects with the same AnsId are both kept.
            this.T_Answer = new HashSet<T_Answer>();
            this.T_UserQuestion = new HashSet<T_UserQuestion>();
        }

        #endregion


        #region Attribute
        /// <summary>
        /// Primary Key,Set as PK of T_Question in the database.,
        /// </summary>
        private int _quId;

        /// <summary>
        /// Set as not null of T_Question in the database.,
        /// </summary>
        private int _subId;

        /// <summary>
        /// Set as not null of T_Question in the database.,
        /// </summary>
        private string _title;

        /// <summary>
        /// Set as not null of T_Question in the database.,
        /// </summary>
        private int _ntype;

        /// <summary>
        /// Set as not null of T_Question in the database.,
        /// </summary>
        private int _status;

        /// <summary>
        /// Set as not null of T_Question in the database.,
        /// </summary>
        private bool _isRequire;

        /// <summary>
        /// Set as not null of T_Question in the database.,
        /// </summary>
        private int _sort;

        /// <summary>
        /// Set as not null of T_Question in the database.,
        /// </summary>
        private DateTime _createTime;

        /// <summary>
        /// Set as not null of T_Question in the database.,
        /// </summary>
        private DateTime _operateTime;

        /// <summary>
        /// Set as not null of T_Question in the database.,
        /// </summary>
        private string _operator;

        /// <summary>
        /// Set as not null of T_Question in the database.,
        /// </summary>
        private int _operatorId;

        /// <summary>
        /// Set as not null of T_Question in the database.,
        /// </summary>
        private decimal _score;

        /// <summary>
        /// External Key History of T_Answer
        /// </summary>
        private ICollection<T_Answer> _t_answer;

        /// <summary>
        /// External Key History of T_Subject
        /// </summary>
        private T_Subject _t_subject;

        /// <summary>
        /// External Key History of T_UserQuestion
        /// </summary>
        private ICollection<T_UserQuestion> _t_userquestion;

        #endregion

        #region Properties


        /// <summary>
        /// Primary Key,
        /// Id!
        /// </summary>
        public int QuId
        {
            get { return _quId; }
            set { _quId = value; }
        }


        /// <summary>
        /// Foreign key of the owning subject. Keep it equal to T_Subject.SubId when both are set.
        /// </summary>
        public int SubId
        {
            get { return _subId; }
            set { _subId = value; }
        }


        /// <summary>
        /// title!
        /// </summary>
        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }

        public int Ntype
        {
            get { return _ntype; }
            set { _ntype = value; }
        }


        public int Status
        {
            get { return _status; }
            set { _status = value; }
        }


        /// <summary>
        /// Whether a participant must answer this question. Nothing in this class enforces it.
        /// </summary>
        public bool IsRequire
        {
            get { return _isRequire; }
            set { _isRequire = value; }
        }


        public int Sort
        {
            get { return _sort; }
            set { _sort = value; }
        }


        /// <summary>
        /// DateTime is a value type, so an unset time reads as DateTime.MinValue, never null.
        /// </summary>
        public DateTime CreateTime
        {
            get { return _createTime; }
            set { _createTime = value; }
        }


        public DateTime OperateTime
        {
            get { return _operateTime; }
            set { _operateTime = value; }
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


        /// <summary>
        /// Points for this question. It is a decimal, so fractional marks such as 2.5 are held
        /// exactly.
        /// </summary>
        public decimal Score
        {
            get { return _score; }
            set { _score = value; }
        }



        /// <summary>
        /// Child T_Answer collection
        /// </summary>
        public virtual ICollection<T_Answer> T_Answer
        {
            // Options for this question. Those with IsRight set are the correct ones.
            get { return _t_answer; }
            set { _t_answer = value; }
        }

        /// <summary>
        /// parent T_Subject.T_QuestionCollection[]
        /// </summary>
        public virtual T_Subject T_Subject
        {
            get { return _t_subject; }
            set { _t_subject = value; }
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
