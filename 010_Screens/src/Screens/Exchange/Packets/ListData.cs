using System;
using System.Data;

namespace Screens.Exchange.Packets
{
    /// <summary>
    /// Rows for a list element of a layout (bound to Table).
    /// </summary>
    [Serializable]
    public class ListData
    {
        public DataTable Table { get; set; } = new DataTable();

        /// <summary>
        /// Makes the table ready to be sent: a DataTable without a name cannot be serialized.
        /// </summary>
        public void Update()
        {
            if (string.IsNullOrEmpty(Table.TableName))
            {
                Table.TableName = "List";
            }

            Table.AcceptChanges();
        }
    }
}
