using System;
using System.Data;

namespace Screens.Exchange.Packets
{
    /// <summary>
    /// Rows for a list element of a layout (bound to Table). The table comes with wCol0, the row's
    /// position, which every caller writes; callers add the other wCol columns they fill.
    /// </summary>
    [Serializable]
    public class ListData
    {
        public DataTable Table { get; set; } = new DataTable();

        public ListData()
        {
            Table.Columns.Add("wCol0", typeof(int));
        }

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
