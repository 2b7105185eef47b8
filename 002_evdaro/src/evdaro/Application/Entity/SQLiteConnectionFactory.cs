/*
 * Serves as EF's default SQLite connection factory, wrapping the given name or connection string
 * in a new SQLiteConnection that is not yet opened.
 */
namespace evdaro.Application.Entity
{
    public class SQLiteConnectionFactory : System.Data.Entity.Infrastructure.IDbConnectionFactory
    {
        public System.Data.Common.DbConnection CreateConnection(string nameOrConnectionString)
        {
            return new System.Data.SQLite.SQLiteConnection(nameOrConnectionString);
        }
    }
}
