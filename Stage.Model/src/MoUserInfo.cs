/*
 * Entity for a user account with login, profile and audit fields. It reaches roles in two ways:
 * directly through MoRoles, and through MoUserAndRole join rows. It also has a MoMenus collection,
 * and MoMenu and MoRole each point back to it with a single MoUserInfo property.
 */
namespace Stage.Model
{
    using System;
    using System.Collections.Generic;
    
    public partial class MoUserInfo
    {
        public MoUserInfo()
        {
            // All three collections start empty, so none of them is null on a new instance.
            this.MoMenus = new HashSet<MoMenu>();
            this.MoRoles = new HashSet<MoRole>();
            this.MoUserAndRoles = new HashSet<MoUserAndRole>();
        }
    
        public int Id { get; set; }
        public string UserName { get; set; }
        public string UserPwd { get; set; }
        public string Email { get; set; }
        public string NickName { get; set; }
        public string Tel { get; set; }
        /// <summary>
        /// Sex is a bool, so it holds only two values.
        /// </summary>
        public bool Sex { get; set; }
        public string Introduce { get; set; }
        public string HeadPhoto { get; set; }
        /// <summary>
        /// Birthday is a string rather than a DateTime, so nothing here checks its format.
        /// </summary>
        public string Birthday { get; set; }
        public string Addr { get; set; }
        public string Blog { get; set; }
        public int Status { get; set; }
        public System.DateTime CreateTime { get; set; }
        public int Operator { get; set; }
        public System.DateTime OperateTime { get; set; }
    
        public virtual ICollection<MoMenu> MoMenus { get; set; }
        public virtual ICollection<MoRole> MoRoles { get; set; }
        public virtual ICollection<MoUserAndRole> MoUserAndRoles { get; set; }
    }
}
