/*
 * Join row pairing one MoUserInfo with one MoRole, holding both ids and a navigation property to
 * each.
 */
namespace Stage.Model
{
    public partial class MoUserAndRole
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public int RoleId { get; set; }
    
        public virtual MoRole MoRole { get; set; }
        public virtual MoUserInfo MoUserInfo { get; set; }
    }
}
