using System;
using Microsoft.WindowsAzure.Storage.Table;

namespace ShowJumping.Web.Models
{
    /// <summary>
    /// A licensed account: one row of the Users table (partition "users", row key the username),
    /// with the salt and hash that /users/generatepassword makes and the end of its licence.
    /// </summary>
    public class User : TableEntity
    {
        public string Username => RowKey;
        public string DisplayName { get; set; }
        public string Salt { get; set; }
        public string Hash { get; set; }
        public DateTime ValidUntil { get; set; }

        public bool IsValid()
        {
            return ValidUntil > DateTime.UtcNow;
        }
    }
}
