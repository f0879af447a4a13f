/*
 * Join row pairing one role with one menu, holding both ids and a navigation property to each.
 */
namespace Stage.Model
{
    public partial class MoRoleAndMenu
    {
        public int Id { get; set; }
        public int RoleId { get; set; }
        public int MenuId { get; set; }
    
        public virtual MoMenu MoMenu { get; set; }
        public virtual MoRole MoRole { get; set; }
    }
}
