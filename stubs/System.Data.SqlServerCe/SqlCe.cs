// Stand-in for SQL Server Compact 4.0's ADO.NET provider (System.Data.SqlServerCe), which is not
// served and does not run here: the connection can be made but not opened.
using System.Data;
using System.Data.Common;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeProviderFactory : DbProviderFactory
    {
    }

    public sealed class SqlCeConnection : DbConnection
    {
        public SqlCeConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public override string ConnectionString { get; set; }
        public override string Database => "";
        public override string DataSource => "";
        public override string ServerVersion => "4.0";
        public override ConnectionState State => ConnectionState.Closed;

        public override void Open()
        {
            throw new PlatformNotSupportedException("SQL Server Compact does not run on this platform.");
        }

        public override void Close() { }
        public override void ChangeDatabase(string databaseName) => throw new PlatformNotSupportedException();
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => throw new PlatformNotSupportedException();
        protected override DbCommand CreateDbCommand() => throw new PlatformNotSupportedException();
    }
}
