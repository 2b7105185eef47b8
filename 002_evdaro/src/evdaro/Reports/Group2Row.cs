using System.Drawing;
using System.Drawing.Printing;

namespace evdaro.Reports
{
    /// <summary>
    /// group row
    /// </summary>
    public class Group2Row : Row
    {
        /// <summary>
        /// The text
        /// </summary>
        private string _text;

        /// <summary>
        /// Initializes a new instance of the <see cref="Group2Row"/> class.
        /// </summary>
        /// <param name="report">The report.</param>
        /// <param name="text">The text.</param>
        public Group2Row(Report report, string text)
            : this(report, text, false)
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="Group2Row"/> class.
        /// </summary>
        /// <param name="report">The report.</param>
        /// <param name="text">The text.</param>
        /// <param name="requiresPageBreakBefore">if set to <c>true</c> [requires page break before].</param>
        public Group2Row(Report report, string text, bool requiresPageBreakBefore)
            : base(report)
        {
            _text = text;
            RequiresPageBreakBefore = requiresPageBreakBefore;
        }

        /// <summary>
        /// Determines whether [is out of print area] [the specified report].
        /// </summary>
        /// <param name="report">The report.</param>
        /// <param name="currentY">The current y.</param>
        /// <returns>True if not on page otherwise false.</returns>
        internal override bool IsOutOfPrintArea(Report report, float currentY)
        {
            float lineHeight = report.Settings.RowLineHeight;
            // The same four-line rule as GroupRow keeps the subtitle together with the rows that
            // follow.
            return currentY + (lineHeight * 4) > report.PrintableAreaRows.Bottom;
        }


        /// <summary>
        /// Prints the title-row with given text.
        /// </summary>
        /// <param name="report">The report.</param>
        /// <param name="y">The current y.</param>
        /// <returns></returns>
        internal override float PrintToBox(Report report, float y)
        {

            // This level adds no bookmark and no top gap, unlike GroupRow.
            float x = report.Settings.MarginLeft;
            float h = report.Settings.RowLineHeight;
            float w = report.PrintableAreaRows.Width;

            report.FillRectangle(Color.Silver, x, y, w, h);
            report.DrawString("-" + _text, report.Settings.RowFont, Color.Black, StringAlignment.Near, x, y, w, h, FontStyle.Bold);
            y += h;
            return y;
        }
    }
}
