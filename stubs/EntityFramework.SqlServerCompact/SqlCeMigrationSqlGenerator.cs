// Stand-in for EntityFramework.SqlServerCompact's migration SQL generator. SQL Server Compact does
// not run here, so there is nothing to generate SQL for.
using System.Collections.Generic;
using System.Data.Entity.Migrations.Model;
using System.Data.Entity.Migrations.Sql;

namespace System.Data.Entity.SqlServerCompact
{
    public class SqlCeMigrationSqlGenerator : MigrationSqlGenerator
    {
        public override IEnumerable<MigrationStatement> Generate(IEnumerable<MigrationOperation> migrationOperations, string providerManifestToken)
        {
            throw new PlatformNotSupportedException("SQL Server Compact does not run on this platform.");
        }
    }
}
