/*
 * Entity for a role with a name, description, enable flag and audit fields; it reaches menus
 * through MoRoleAndMenu rows and users through MoUserAndRole rows, and it also holds one
 * MoUserInfo reference.
 */
namespace Stage.Model
{
    using System;
    using System.Collections.Generic;
    
    public partial class MoRole
    {
        public MoRole()
        {
            // Both join collections start empty, so neither is null on a new role.
            this.MoRoleAndMenus = new HashSet<MoRoleAndMenu>();
            this.MoUserAndRoles = new HashSet<MoUserAndRole>();
        }
    
        public int Id { get; set; }
        public string Name { get; set; }
        public string Des { get; set; }
        public bool IsEnable { get; set; }
        public System.DateTime CreateTime { get; set; }
        public int Operator { get; set; }
        public System.DateTime OperateTime { get; set; }
    
        public virtual MoUserInfo MoUserInfo { get; set; }
        public virtual ICollection<MoRoleAndMenu> MoRoleAndMenus { get; set; }
        public virtual ICollection<MoUserAndRole> MoUserAndRoles { get; set; }
    }
}
