/*
 * Entity Framework context that exposes a DbSet for each entity in this model and takes its
 * connection string by the name StageEntities from configuration.
 */
namespace Stage.Model
{
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;

    public partial class StageEntities : DbContext
    {
        public StageEntities()
            : base("name=StageEntities")
        {
        }
    
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Throwing UnintentionalCodeFirstException stops Code First model building, so the
            // model must come from the mapping metadata named by the connection string.
            throw new UnintentionalCodeFirstException();
        }
    
        public virtual DbSet<MoMenu> MoMenus { get; set; }
        public virtual DbSet<MoRole> MoRoles { get; set; }
        public virtual DbSet<MoRoleAndMenu> MoRoleAndMenus { get; set; }
        public virtual DbSet<MoUserAndRole> MoUserAndRoles { get; set; }
        /// <summary>
        /// The set for MoUserInfo is named MoUserInfoes, not MoUserInfos.
        /// </summary>
        public virtual DbSet<MoUserInfo> MoUserInfoes { get; set; }
        public virtual DbSet<MoApiManager> MoApiManagers { get; set; }
        public virtual DbSet<MoApiRelation> MoApiRelations { get; set; }
        public virtual DbSet<MoApiUser> MoApiUsers { get; set; }
        public virtual DbSet<MoLog> MoLogs { get; set; }
    }
}
