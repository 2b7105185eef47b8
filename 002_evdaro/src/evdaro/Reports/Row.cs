using System.Collections.Generic;

namespace evdaro.Reports
{
    /// <summary>
    /// A table row: one cell per column of the report's column header row. Constructing a row adds
    /// it to the report.
    /// </summary>
    public class Row
    {
        /// <summary>
        /// The cells, in column order; missing cells print empty.
        /// </summary>
        public List<Cell> Cells = new List<Cell>();

        /// <summary>
        /// Starts a new page before this row unless the row is the first on its page.
        /// </summary>
        public bool RequiresPageBreakBefore;

        public Row(Report report)
        {
            report.Rows.Add(this);
        }

        public Row(Report report, params Cell[] cells)
            : this(report)
        {
            Cells.AddRange(cells);
        }

        /// <summary>
        /// True if the row does not fit between currentY and the bottom of the rows' area.
        /// </summary>
        internal virtual bool IsOutOfPrintArea(Report report, float currentY)
        {
            return currentY + report.Settings.RowLineHeight > report.PrintableAreaRows.Bottom;
        }

        /// <summary>
        /// Prints the cells under their columns (zero-width columns are skipped) and returns the y
        /// below the row.
        /// </summary>
        internal virtual float PrintToBox(Report report, float y)
        {
            float x = report.Settings.MarginLeft;
            List<Column> columns = report.ColumnHeaders[0].Columns;
            for (int i = 0; i < columns.Count; i++)
            {
                Column c = columns[i];
                if (c.Width <= 0) continue;
                (i < Cells.Count ? Cells[i] : Cell.Empty).Print(report, x, y, c);
                x += c.Width + report.SpaceX;
            }
            return y + report.Settings.RowLineHeight;
        }
    }
}
