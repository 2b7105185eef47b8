/*
 * Holds the database connection choice and the server host and credentials, defaulting to a SQL
 * Server Compact file. It uses ExpandableConverter as its type converter. ToString gives the
 * connection type name, for example "SqlCeLocalFile", and appends host and credentials in
 * parentheses only for SqlServer.
 */
using evdaro.Settings;
using System;
using System.ComponentModel;

namespace evdaro.Application.Entity
{
    [Serializable]


    [TypeConverter(typeof(ExpandableConverter<DatabaseSettings>))]
    public class DatabaseSettings
    {


        public DatabaseSettings()
        {
            ConnectionType = DatabaseContext.DatabaseConnectionTypes.SqlCeLocalFile;
            Host = "localhost";
            Username = "sa";
            Password = "root";
        }

        /// <summary>
        /// DatabaseConfiguration and DatabaseContext switch on this to pick the provider,
        /// connection and file extension; only SqlCeLocalFile and SQLiteLocalFile are handled
        /// there.
        /// </summary>
        public DatabaseContext.DatabaseConnectionTypes ConnectionType { get; set; }
        public string Host { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public bool MigrateToLatestVersion { get; set; } = true;

        public override string ToString()
        {
            string s = ConnectionType.ToString();
            switch (ConnectionType)
            {
                case DatabaseContext.DatabaseConnectionTypes.SqlServer:
                    s += " (" + Host + ", " + Username + ", " + Password + ")";
                    break;
                default:
                    break;
            }
            return s;
        }
    }
}
