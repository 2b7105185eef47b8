using System.Collections.Generic;

namespace evdaro.Reports
{
    /// <summary>
    /// A report's column header row which containing all columns to report
    /// </summary>
    public class ColumnHeaderRow
    {
        #region Constructor
        /// <summary>
        /// Constructor without columns
        /// </summary>
        public ColumnHeaderRow(Report report)
            : this(report, null) { }

        /// <summary>
        /// Constructor with param columns
        /// </summary>
        /// <param name="report"></param>
        /// <param name="columns">Paramarray of <c>Columns</c></param>
        public ColumnHeaderRow(Report report, params Column[] columns)
        {
            _report = report;
            if(columns != null) Columns.AddRange(columns);
            // Constructing the row registers it in report.ColumnHeaders; a null report throws
            // here.
            report.ColumnHeaders.Add(this);
        }
        #endregion "Constructor"


        /// <summary>
        /// the column's collection
        /// </summary>
        public System.Collections.Generic.List<Column> Columns = new List<Column>();


        /// <summary>
        /// Returns the with incl space.
        /// </summary>
        /// <value>
        /// The width incl space.
        /// </value>
        public float WidthIncludingSpace
        {
            get
            {
                float width = 0;
                foreach(Column c in this.Columns) {
                    // Only columns wider than zero add SpaceX. Example: widths 20, 0, 30 with
                    // SpaceX 2 give 20+0+30+2+2 = 54.
                    width +=  c.Width + ((c.Width > 0) ? _report.SpaceX : 0);
                }
                return width;
            }
        }

        /// <summary>
        /// Clones the specified with captions.
        /// </summary>
        /// <param name="withCaptions">if set to <c>true</c> [with captions].</param>
        /// <returns></returns>
        public ColumnHeaderRow Clone(bool withCaptions)
        {
            // The clone is also added to report.ColumnHeaders through the constructor, so cloning
            // adds one more header row to the report.
            ColumnHeaderRow chr = new ColumnHeaderRow(_report);
            foreach(Column c in Columns) {
                chr.Columns.Add(c.Clone(withCaptions));
            }
            return chr;
        }

        /// <summary>
        /// The report
        /// </summary>
        private Report _report;

    }

}
