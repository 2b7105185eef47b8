using System.Drawing;
using System.Drawing.Printing;

namespace evdaro.Reports
{
    /// <summary>
    /// Speacial kind of Row which can be used to create a subtitle level
    /// </summary>
    public class GroupRow : Row
    {
        /// <summary>
        /// The text
        /// </summary>
        private string _text;

        /// <summary>
        /// Initializes a new instance of the <see cref="GroupRow"/> class.
        /// </summary>
        /// <param name="report">The report.</param>
        /// <param name="text">The text.</param>
        public GroupRow(Report report, string text)
            : this(report, text, false)
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="GroupRow"/> class.
        /// </summary>
        /// <param name="report">The report.</param>
        /// <param name="text">The text.</param>
        /// <param name="requiresPageBreakBefore">if set to <c>true</c> [requires page break before].</param>
        public GroupRow(Report report, string text, bool requiresPageBreakBefore)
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
            // The row needs room for four row lines, so a group title is not left alone at the
            // foot of a page.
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
            // A top-level bookmark is recorded at the row's position before y is moved.
            report.AddBookmark(0, _text, y);
            float x = report.Settings.MarginLeft;
            // A one-unit gap sits above the silver bar; Group2Row leaves no gap.
            y++;
            float w = report.PrintableAreaRows.Width;
            float h = report.Settings.RowLineHeight;

            report.FillRectangle(Color.Silver, x, y, w, h);
            // The dash is added to the text on both group row kinds.
            report.DrawString("-" + _text, report.Settings.RowFont, Color.Black, StringAlignment.Near, x, y, w, h, FontStyle.Bold);
            y += h;
            return y;
        }
    }
}
