/*
 * Entity for an API client account, holding company and contact details, login name and password,
 * a token key, an Ips string, a status and a creation time, plus its MoApiRelation rows to
 * MoApiManager entries.
 */
namespace Stage.Model
{
    using System;
    using System.Collections.Generic;
    
    public partial class MoApiUser
    {
        public MoApiUser()
        {
            // Starting with an empty set means MoApiRelations is never null on a new account.
            this.MoApiRelations = new HashSet<MoApiRelation>();
        }
    
        public int UserId { get; set; }
        public string CompanyName { get; set; }
        public string Tel { get; set; }
        public string UserName { get; set; }
        public string UserPwd { get; set; }
        public string TokenKey { get; set; }
        public string Ips { get; set; }
        /// <summary>
        /// Status is a plain int, so nothing in this class limits it to the values of an enum.
        /// </summary>
        public int Status { get; set; }
        public System.DateTime CreateTime { get; set; }
    
        public virtual ICollection<MoApiRelation> MoApiRelations { get; set; }
    }
}
