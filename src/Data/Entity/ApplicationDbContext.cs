using System.Data.Entity;

namespace SELMELIN.Data.Entity
{
    /// <summary>The request's database context (PgSqlServices); the managers run their SQL over its connection string.</summary>
    public class ApplicationDbContext : DbContext
    {
        static ApplicationDbContext()
        {
            Database.SetInitializer<ApplicationDbContext>(null);
        }

        public ApplicationDbContext() : base("name=PgSqlServices")
        {
        }

        public static ApplicationDbContext Create()
        {
            return new ApplicationDbContext();
        }
    }
}
