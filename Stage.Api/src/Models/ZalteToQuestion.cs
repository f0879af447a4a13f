/*
 * Maps the questionnaire database onto seven entity sets through EF6. Keys and relations are
 * declared in OnModelCreating rather than found by convention. The model never shapes the
 * database: table names are taken unpluralized and no initializer runs.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration.Conventions;

namespace Stage.Api.Models
{
    /// <summary>
    /// 问卷库: the tables of the schema file, connection string ZalteToQuestion.
    /// </summary>
    public class ZalteToQuestion : DbContext
    {
        /// <summary>
        /// With no initializer, a mismatch between this model and the tables shows up only when a
        /// query runs.
        /// </summary>
        static ZalteToQuestion()
        {
            // The tables come from the schema file, never from this model.
            Database.SetInitializer<ZalteToQuestion>(null);
        }

        /// <summary>
        /// The name= form makes EF read the connection string from the config file and throw if it
        /// is missing.
        /// </summary>
        public ZalteToQuestion() : base("name=ZalteToQuestion")
        {
        }

        public virtual DbSet<T_Subject> T_Subject { get; set; }
        public virtual DbSet<T_Question> T_Question { get; set; }
        public virtual DbSet<T_Answer> T_Answer { get; set; }
        public virtual DbSet<T_UserSubject> T_UserSubject { get; set; }
        public virtual DbSet<T_UserQuestion> T_UserQuestion { get; set; }
        public virtual DbSet<T_UserAnswer> T_UserAnswer { get; set; }
        public virtual DbSet<T_Autokey> T_Autokey { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Without this, entity T_Subject would be looked up as table T_Subjects.
            modelBuilder.Conventions.Remove<PluralizingTableNameConvention>();

            // Names such as SubId, QuId and AnsId fit neither the Id nor the type-name-plus-Id
            // convention, so each key is named here.
            modelBuilder.Entity<T_Subject>().HasKey(b => b.SubId);
            modelBuilder.Entity<T_Question>().HasKey(b => b.QuId);
            modelBuilder.Entity<T_Answer>().HasKey(b => b.AnsId);
            modelBuilder.Entity<T_UserAnswer>().HasKey(b => b.Id);
            modelBuilder.Entity<T_Autokey>().HasKey(b => b.AutoId);
            // The submission keys are taken from T_Autokey, not made by the database.
            modelBuilder.Entity<T_UserSubject>().HasKey(b => b.UserId).Property(b => b.UserId).HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
            modelBuilder.Entity<T_UserQuestion>().HasKey(b => b.UserQuId).Property(b => b.UserQuId).HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);

            // Every relation is required: a question needs its subject and an answer its question,
            // each through the foreign key named here.
            modelBuilder.Entity<T_Subject>().HasMany(b => b.T_Question).WithRequired(b => b.T_Subject).HasForeignKey(b => b.SubId);
            modelBuilder.Entity<T_Subject>().HasMany(b => b.T_UserSubject).WithRequired(b => b.T_Subject).HasForeignKey(b => b.SubId);
            modelBuilder.Entity<T_Question>().HasMany(b => b.T_Answer).WithRequired(b => b.T_Question).HasForeignKey(b => b.QuId);
            modelBuilder.Entity<T_Question>().HasMany(b => b.T_UserQuestion).WithRequired(b => b.T_Question).HasForeignKey(b => b.QuId);
            // T_UserSubject's key UserId is also the foreign key of T_UserQuestion and
            // T_UserAnswer, so all rows of one submission share that value.
            modelBuilder.Entity<T_UserSubject>().HasMany(b => b.T_UserQuestion).WithRequired(b => b.T_UserSubject).HasForeignKey(b => b.UserId);
            modelBuilder.Entity<T_UserSubject>().HasMany(b => b.T_UserAnswer).WithRequired(b => b.T_UserSubject).HasForeignKey(b => b.UserId);
            // T_UserAnswer has two required parents: its T_UserSubject by UserId and its
            // T_UserQuestion by UserQuId.
            modelBuilder.Entity<T_UserQuestion>().HasMany(b => b.T_UserAnswer).WithRequired(b => b.T_UserQuestion).HasForeignKey(b => b.UserQuId);
        }
    }
}
