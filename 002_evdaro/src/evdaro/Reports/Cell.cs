using System;
using System.Drawing;
using System.Drawing.Printing;

namespace evdaro.Reports
{
    /// <summary>
    /// A single Row Cell.
    /// </summary>
    public class Cell
    {
        /// <summary>
        /// The scale global
        /// </summary>
        public static bool ScaleGlobal;

        /// <summary>
        /// Returns or sets the text.
        /// </summary>
        public object Text = "";

        /// <summary>
        /// If set to a value other than transparent the background color of the cell will be colored accordingly.
        /// </summary>
        public Color BackgroundColor = Color.Empty;

        /// <summary>
        /// If set to a value other than transparent the foreground color of the cell text will be colored accordingly.
        /// </summary>
        public Color ForegroundColor = Color.Empty;


        /// <summary>
        /// The nullable font style
        /// </summary>
        public FontStyle? FontStyle;

        /// <summary>
        /// The custom font
        /// </summary>
        public Font Font;

        /// <summary>
        /// The nullable string alignment
        /// </summary>
        public StringAlignment? Alignment;

        /// <summary>
        /// The scale
        /// </summary>
        public bool Scale;


        /// <summary>
        /// Initializes a new instance of the <see cref="Cell"/> class.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="fontStyle">The font style.</param>
        /// <param name="alignment">The alignment.</param>
        public Cell(object text, FontStyle fontStyle, StringAlignment alignment)
        {
            // Every constructor copies the static ScaleGlobal, so changing it affects only cells
            // created afterwards.
            Text = text;
            FontStyle = fontStyle;
            Alignment = alignment;
            Scale = ScaleGlobal;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Cell"/> class.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="text">The text.</param>
        public Cell(Row parent, object text)
        {
            Text = text;
            // This constructor adds the cell to the parent row itself; adding it again would list
            // it twice. A null parent throws here.
            parent.Cells.Add(this);
            Scale = ScaleGlobal;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Cell"/> class.
        /// </summary>
        /// <param name="text">The text.</param>
        public Cell(object text)
        {
            Text = text;
            Scale = ScaleGlobal;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Cell"/> class.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="backgroundColor">Color of the background.</param>
        /// <param name="foregroundColor">Color of the foreground.</param>
        public Cell(object text, Color backgroundColor, Color foregroundColor)
        {
            Text = text;
            BackgroundColor = backgroundColor;
            ForegroundColor = foregroundColor;
            Scale = ScaleGlobal;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Cell"/> class.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="fontStyle">The font style.</param>
        public Cell(object text, FontStyle fontStyle)
        {
            Text = text;
            FontStyle = fontStyle;
            Scale = ScaleGlobal;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Cell"/> class.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="font">The font.</param>
        /// <param name="alignment">The alignment.</param>
        public Cell(object text, Font font, StringAlignment? alignment = null)
        {
            Text = text;
            Font = font;
            Alignment = alignment;
            Scale = ScaleGlobal;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Cell"/> class.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="fontStyle">The font style.</param>
        /// <param name="alignment">The alignment.</param>
        /// <param name="foregroundColor">The foreground color.</param>
        public Cell(object text, FontStyle fontStyle, StringAlignment alignment, Color foregroundColor)
        {
            Text = text;
            FontStyle = fontStyle;
            Alignment = alignment;
            ForegroundColor = foregroundColor;
            Scale = ScaleGlobal;
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // A null Text throws here, unlike Print, which prints null as an empty string.
            return Text.ToString();
        }

        /// <summary>
        /// Prints at the specified rectangle.
        /// </summary>
        /// <param name="report">The report.</param>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <param name="c">The c.</param>
        internal void Print(
            Report report,
            float x,
            float y,
            Column c)
        {
            // The cell's own alignment, style and background win when set; otherwise the column's
            // values apply.
            StringAlignment useAlignment = Alignment != null ? Alignment.Value : c.Alignment;
            System.Drawing.FontStyle useStyle = FontStyle != null ? FontStyle.Value : c.FontStyle;

            // Color.Empty means "not set" here. Color.Transparent is a different value and would
            // still be filled.
            Color useBackColor = BackgroundColor != Color.Empty ? BackgroundColor : c.BackgroundColor;

            // With no font of its own, the cell uses the report's row font.
            Font useFont = (Font != null) ? Font : report.Settings.RowFont;

            string useText = Text?.ToString() ?? "";

            // With Scale set, the font is fitted to the column width and row height, both
            // converted from millimetres to points.
            if(Scale) {
                useFont = report.GetAdjustedFont(useText, useFont, new SizeF(Report.mm2point(c.WidthToUse), Report.mm2point(report.Settings.RowLineHeight)));
            }

            if(useBackColor != Color.Empty) {
                report.FillRectangle(useBackColor, x, y, c.WidthToUse, report.Settings.RowLineHeight);
            }

            // The text is drawn in the cell's ForegroundColor when set; otherwise it is black.
            Color useForeColor = ForegroundColor != Color.Empty ? ForegroundColor : Color.Black;
            report.DrawString(useText, useFont, useForeColor, useAlignment, x, y, c.WidthToUse, report.Settings.RowLineHeight, useStyle);

        }

        /// <summary>
        /// Returns an empty cell static object
        /// </summary>
        public static Cell Empty
        {
            get
            {
                // The shared empty cell is created on first use without a lock; callers that
                // change its fields change it for everyone.
                if(_empty == null) {
                    _empty = new Cell("");
                }
                return _empty;

            }
        }

        /// <summary>
        /// The empty
        /// </summary>
        static Cell _empty;
    }

}
