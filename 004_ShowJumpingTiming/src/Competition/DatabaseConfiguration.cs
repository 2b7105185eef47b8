/*
 * Entity Framework migrations configuration for DatabaseContext. It applies schema changes
 * automatically, even when they drop data. The SQL generator is chosen from the connection type in
 * the shared base context settings, either SQL Server Compact or SQLite local files. Any other
 * connection type makes the constructor throw ArgumentOutOfRangeException.
 */
using System.Data.Entity.Migrations;
using System.Data.Entity.SqlServerCompact;
using System.Data.SQLite.EF6.Migrations;
using System.Linq;

namespace ShowJumping.Timing.Competition
{
    internal sealed class DatabaseConfiguration : DbMigrationsConfiguration<DatabaseContext>
    {
        public DatabaseConfiguration()
        {
            AutomaticMigrationsEnabled = true;
            AutomaticMigrationDataLossAllowed = true;
            switch (evdaro.Application.Entity.DatabaseContext.Settings.ConnectionType)
            {
                case evdaro.Application.Entity.DatabaseContext.DatabaseConnectionTypes.SqlCeLocalFile:
                    SetSqlGenerator("System.Data.SqlServerCe.4.0", new SqlCeMigrationSqlGenerator());
                    break;
                case evdaro.Application.Entity.DatabaseContext.DatabaseConnectionTypes.SQLiteLocalFile:
                    SetSqlGenerator("System.Data.SQLite", new SQLiteMigrationSqlGenerator());
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }

        protected override void Seed(DatabaseContext context)
        {
            // A default Tournament is added only when the table is empty, so running the
            // migrations again does not duplicate it.
            if (context.Tournaments.Count() == 0)
            {
                Tournament tournament = new Tournament();
                context.Tournaments.Add(tournament);
            }
        }
    }
}
