using System;
using System.Web;

namespace Stage.Api.Models
{
    /// <summary>
    /// One answer option of a question. There is no constructor, so every field starts at its type
    /// default: zero, false, DateTime.MinValue, or null for strings.
    /// </summary>
    public class T_Answer
    {
        #region Attribute
        /// <summary>
        /// Primary Key,Set as PK of T_Answer in the database.,
        /// </summary>
        private int _ansId;

        /// <summary>
        /// Set as  of T_Answer in the database.,
        /// </summary>
        private int _quId;

        /// <summary>
        /// Set as  of T_Answer in the database.,
        /// </summary>
        private string _ansTitle;

        /// <summary>
        /// Set as not null of T_Answer in the database.,
        /// </summary>
        private int _status;

        /// <summary>
        /// Set as  of T_Answer in the database.,
        /// </summary>
        private int _sort;

        /// <summary>
        /// Set as  of T_Answer in the database.,
        /// </summary>
        private DateTime _createTime;

        /// <summary>
        /// Set as  of T_Answer in the database.,
        /// </summary>
        private DateTime _operateTime;

        /// <summary>
        /// Set as  of T_Answer in the database.,
        /// </summary>
        private string _operator;

        /// <summary>
        /// Set as  of T_Answer in the database.,
        /// </summary>
        private int _operatorId;

        /// <summary>
        /// Set as  of T_Answer in the database.,
        /// </summary>
        private bool _isRight;

        /// <summary>
        /// External Key History of T_Question
        /// </summary>
        private T_Question _t_question;

        #endregion

        #region Properties


        /// <summary>
        /// Primary Key,
        /// </summary>
        public int AnsId
        {
            get { return _ansId; }
            set { _ansId = value; }
        }


        /// <summary>
        /// Foreign key of the owning question. Keep it equal to T_Question.QuId when both are set.
        /// </summary>
        public int QuId
        {
            get { return _quId; }
            set { _quId = value; }
        }


        public string AnsTitle
        {
            get { return _ansTitle; }
            set { _ansTitle = value; }
        }


        public int Status
        {
            get { return _status; }
            set { _status = value; }
        }


        /// <summary>
        /// Position among the question's options. This class does not check that it is unique.
        /// </summary>
        public int Sort
        {
            get { return _sort; }
            set { _sort = value; }
        }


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
        /// Marks this option as a correct one. Nothing here limits how many options of one question
        /// have it set.
        /// </summary>
        public bool IsRight
        {
            get { return _isRight; }
            set { _isRight = value; }
        }



        /// <summary>
        /// parent T_Question.T_AnswerCollection[]
        /// </summary>
        public virtual T_Question T_Question
        {
            // Virtual so Entity Framework can override it in a proxy and load the question on
            // first access.
            get { return _t_question; }
            set { _t_question = value; }
        }

        #endregion
    }
}
