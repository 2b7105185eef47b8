/*
 * Registers Entity Framework 6 providers for whichever local-file database type
 * DatabaseContext.Settings names. EF finds this class through the DbConfigurationType attribute on
 * DatabaseContext and builds it once, so ConnectionType must be set before the first context is
 * created; later changes are not seen. For SQL Server Compact it sets a default connection
 * factory, a provider factory and a migration SQL generator. For SQLite it sets the same three and
 * also adds provider services and a provider factory resolver.
 */
using System;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.EntityClient;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Migrations.Sql;
using evdaro.Logging;

namespace evdaro.Application.Entity
{
    public class DatabaseConfiguration : DbConfiguration
    {
        public DatabaseConfiguration()
        {
            // Only the two local-file types register anything; any other value leaves EF's
            // defaults, and DatabaseContext.LoadOrCreate throws NotSupportedException for those
            // types anyway.
            switch (DatabaseContext.Settings.ConnectionType)
            {
                case DatabaseContext.DatabaseConnectionTypes.SqlCeLocalFile:
                    SetDefaultConnectionFactory(new SqlCeConnectionFactory("System.Data.SqlServerCe.4.0"));
                    SetProviderFactory("System.Data.SqlServerCe.4.0", new System.Data.SqlServerCe.SqlCeProviderFactory());
                    SetMigrationSqlGenerator("System.Data.SqlServerCe.4.0", () => new System.Data.Entity.SqlServerCompact.SqlCeMigrationSqlGenerator());
                    break;
                case DatabaseContext.DatabaseConnectionTypes.SQLiteLocalFile:
                    // Used when EF builds a connection from a name or connection string rather
                    // than from the CurrentConnection handed to the context.
                    SetDefaultConnectionFactory(new SQLiteConnectionFactory());
                    SetProviderFactory("System.Data.SQLite.EF6", new System.Data.SQLite.EF6.SQLiteProviderFactory());
                    // The contexts' SQLiteConnection names "System.Data.SQLite": its factory, the EF6
                    // provider services and the migration SQL are registered under that name.
                    SetProviderFactory("System.Data.SQLite", System.Data.SQLite.SQLiteFactory.Instance);
                    SetProviderServices("System.Data.SQLite", (DbProviderServices)((IServiceProvider)System.Data.SQLite.EF6.SQLiteProviderFactory.Instance).GetService(typeof(DbProviderServices)));
                    // The resolver maps a live connection object back to its factory, so EF can
                    // get from the context's SQLiteConnection to the registered SQLite factory.
                    SetProviderFactoryResolver(new ProviderFactoryResolver());
                    SetMigrationSqlGenerator("System.Data.SQLite", () => new System.Data.SQLite.EF6.Migrations.SQLiteMigrationSqlGenerator());
                    break;
            }
        }

        /// <summary>
        /// Finds the factory of a connection (Mono does not: DESIGN.md, "SQLite under Mono").
        /// </summary>
        private class ProviderFactoryResolver : IDbProviderFactoryResolver
        {
            /// <summary>
            /// Matches on the runtime type with "is", so subclasses of these connection types match
            /// too; any other connection type gets null.
            /// </summary>
            public DbProviderFactory ResolveProviderFactory(DbConnection connection)
            {
                if (connection is System.Data.SQLite.SQLiteConnection)
                    return System.Data.SQLite.SQLiteFactory.Instance;
                if (connection is EntityConnection)
                    return EntityProviderFactory.Instance;
                return null;
            }
        }

    }
}
