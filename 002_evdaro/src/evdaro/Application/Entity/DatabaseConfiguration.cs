using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Migrations.Sql;
using evdaro.Logging;

namespace evdaro.Application.Entity
{
    public class DatabaseConfiguration : DbConfiguration
    {
        public DatabaseConfiguration()
        {
            switch (DatabaseContext.Settings.ConnectionType)
            {
                case DatabaseContext.DatabaseConnectionTypes.SqlServerCe:
                    SetDefaultConnectionFactory(new SqlCeConnectionFactory("System.Data.SqlServerCe.4.0"));
                    SetProviderFactory("System.Data.SqlServerCe.4.0", new System.Data.SqlServerCe.SqlCeProviderFactory());
                    SetMigrationSqlGenerator("System.Data.SqlServerCe.4.0", () => new System.Data.Entity.SqlServerCompact.SqlCeMigrationSqlGenerator());
                    break;
                case DatabaseContext.DatabaseConnectionTypes.Sqlite:
                    SetDefaultConnectionFactory(new SQLiteConnectionFactory());
                    SetProviderFactory("System.Data.SQLite.EF6", new System.Data.SQLite.EF6.SQLiteProviderFactory());
                    SetMigrationSqlGenerator("System.Data.SQLite.EF6", () => new System.Data.SQLite.EF6.Migrations.SQLiteMigrationSqlGenerator());
                    break;
            }
        }

    }
}
