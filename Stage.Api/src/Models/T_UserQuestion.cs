/*
 * Links one user to one question by id, with virtual navigation properties to the question, the
 * user's answers and a T_UserSubject.
 */
using System.Collections.Generic;

namespace Stage.Api.Models
{
    /// <summary>
    /// 用户问题
    /// </summary>
    public class T_UserQuestion
    {
        public T_UserQuestion()
        {
            // Starts answers empty so a new instance accepts additions without a null check.
            this.T_UserAnswer = new HashSet<T_UserAnswer>();
        }
    
        /// <summary>
        /// 用户问题ID
        /// </summary>
        public int UserQuId { get; set; }
        /// <summary>
        /// 用户ID
        /// </summary>
        public int UserId { get; set; }
        /// <summary>
        /// 问题ID
        /// </summary>
        public int QuId { get; set; }
    
        public virtual T_Question T_Question { get; set; }
        public virtual ICollection<T_UserAnswer> T_UserAnswer { get; set; }
        public virtual T_UserSubject T_UserSubject { get; set; }
    }
}
