using System;
using System.Drawing;
using System.Drawing.Printing;

namespace evdaro.Reports
{
    /// <summary>
    /// A single report column
    /// </summary>
    public class Column
    {
        /// <summary>
        /// The caption
        /// </summary>
        public string Caption;
        /// <summary>
        /// The width
        /// </summary>
        public float Width;
        /// <summary>
        /// The width source
        /// </summary>
        private float _widthSource;
        /// <summary>
        /// The allow width adjust
        /// </summary>
        public bool AllowWidthAdjust;
        /// <summary>
        /// The foreground color
        /// </summary>
        public Color ForegroundColor;
        /// <summary>
        /// The background color
        /// </summary>
        public Color BackgroundColor;
        /// <summary>
        /// The alignment
        /// </summary>
        public StringAlignment Alignment;
        /// <summary>
        /// The style
        /// </summary>
        public FontStyle FontStyle;

        /// <summary>
        /// Initializes a new instance of the <see cref="Column"/> class.
        /// </summary>
        /// <param name="caption">The caption.</param>
        /// <param name="width">The width.</param>
        /// <param name="allowWidthAdjust">if set to <c>true</c> [allow width adjust].</param>
        /// <param name="alignment">The alignment.</param>
        /// <param name="style">The style.</param>
        /// <param name="backgroundColor">Color of the background.</param>
        /// <param name="foregroundColor">Color of the foreground.</param>
        public Column(string caption, float width, bool allowWidthAdjust, StringAlignment alignment, FontStyle style, Color backgroundColor, Color foregroundColor)
            : this(null, caption, width, allowWidthAdjust, alignment, style, backgroundColor, foregroundColor)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Column"/> class.
        /// </summary>
        /// <param name="columnHeaderRow">The column header row.</param>
        /// <param name="caption">The caption.</param>
        /// <param name="width">The width.</param>
        /// <param name="allowWidthAdjust">if set to <c>true</c> [allow width adjust].</param>
        /// <param name="alignment">The alignment.</param>
        /// <param name="style">The style.</param>
        /// <param name="backgroundColor">Color of the background.</param>
        /// <param name="foregroundColor">Color of the foreground.</param>
        public Column(ColumnHeaderRow columnHeaderRow, string caption, float width, bool allowWidthAdjust, StringAlignment alignment, FontStyle style, Color backgroundColor, Color foregroundColor)
        {
            Caption = caption;
            Width = width;
            // The constructor width is kept as _widthSource so WidthToUse can tell how much Width
            // has grown since.
            _widthSource = width;
            AllowWidthAdjust = allowWidthAdjust;
            Alignment = alignment;
            FontStyle = style;
            BackgroundColor = backgroundColor;
            ForegroundColor = foregroundColor;

            // A non-null header row gets this column added; a null one leaves it unattached.
            if(columnHeaderRow != null) {
                columnHeaderRow.Columns.Add(this);
            }
        }


        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return Caption + " " + Width + " " + Alignment + " " + FontStyle;
        }

        /// <summary>
        /// Gets the width to use (considering Far alignment)
        /// </summary>
        /// <value>
        /// The width to use.
        /// </value>
        public float WidthToUse
        {
            get
            {
                switch(Alignment) {
                    case StringAlignment.Near:
                    case StringAlignment.Center:
                        return Width;
                    case StringAlignment.Far:
                        // Far-aligned columns use half of any added width. Example: source 20,
                        // Width 30 gives (30-20)/2+20 = 25.
                        return (Width - _widthSource) / 2 + _widthSource;
                    default:
                        // StringAlignment has only these three values, so this is reached only
                        // with a value cast from outside the enum.
                        throw new NotSupportedException();
                }
            }
        }


        /// <summary>
        /// Prints the specified report.
        /// </summary>
        /// <param name="report">The report.</param>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        internal void Print(
            Report report,
            float x,
            float y)
        {
            float h = report.Settings.RowLineHeight;
            // The caption is always drawn white and bold in the row font, whatever the column's
            // colours and style.
            report.DrawString(Caption, report.Settings.RowFont, Color.White, Alignment, x, y, WidthToUse, h, FontStyle.Bold);
        }

        /// <summary>
        /// Clones the specified with caption.
        /// </summary>
        /// <param name="withCaption">if set to <c>true</c> [with caption].</param>
        /// <returns></returns>
        public Column Clone(bool withCaption)
        {
            // The clone gets no header row and starts its width source from the current Width, so
            // a later WidthToUse measures growth from that width.
            return new Column(withCaption ? Caption : "", Width, AllowWidthAdjust, Alignment, FontStyle, BackgroundColor, ForegroundColor);
        }
    }

}
