/*
 * Entity for a menu entry: IsMenu marks whether it is a menu, ParentId and Sort are plain ints,
 * and it reaches roles through MoRoleAndMenu rows and one MoUserInfo through its navigation
 * property.
 */
namespace Stage.Model
{
    using System;
    using System.Collections.Generic;
    
    public partial class MoMenu
    {
        public MoMenu()
        {
            // Starting with an empty set means MoRoleAndMenus is never null on a new entry.
            this.MoRoleAndMenus = new HashSet<MoRoleAndMenu>();
        }
    
        public int Id { get; set; }
        public string Name { get; set; }
        public string Link { get; set; }
        public string Des { get; set; }
        public string Icon { get; set; }
        public int Sort { get; set; }
        public int ParentId { get; set; }
        public bool IsEnable { get; set; }
        public System.DateTime CreateTime { get; set; }
        /// <summary>
        /// Operator is an int id, and OperateTime sits next to it and is separate from CreateTime.
        /// </summary>
        public int Operator { get; set; }
        public System.DateTime OperateTime { get; set; }
        public bool IsMenu { get; set; }
    
        public virtual MoUserInfo MoUserInfo { get; set; }
        public virtual ICollection<MoRoleAndMenu> MoRoleAndMenus { get; set; }
    }
}
