/*
 * Join row linking one MoApiUser to one MoApiManager, with a MaxNum and NowNum count pair kept for
 * that pairing.
 */
namespace Stage.Model
{
    using System;
    
    public partial class MoApiRelation
    {
        public int Id { get; set; }
        public int MaxNum { get; set; }
        public int NowNum { get; set; }
        public System.DateTime CreateTime { get; set; }
        public int UserId { get; set; }
        /// <summary>
        /// The UserId and ApiId values sit next to the MoApiUser and MoApiManager navigation
        /// properties below.
        /// </summary>
        public int ApiId { get; set; }
    
        public virtual MoApiManager MoApiManager { get; set; }
        public virtual MoApiUser MoApiUser { get; set; }
    }
}
