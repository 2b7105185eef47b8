using System;
using System.Collections.Generic;
using System.Drawing;
using evdaro.Printouts;

namespace evdaro.Reports
{
    /// <summary>
    /// Table report: the rows under the first column header row, laid out page by page on the
    /// evdaro printout style (header, footer with page numbers) and saved as a PDF. Sizes are
    /// millimetres, taken from <see cref="ListSettingsBase"/>.
    /// </summary>
    public class Report : evdaro.Printouts.Report
    {
        public ListSettingsBase Settings;
        public Options Options;
        public List<ColumnHeaderRow> ColumnHeaders = new List<ColumnHeaderRow>();
        public List<Row> Rows = new List<Row>();

        /// <summary>
        /// The area of the current page left for rows, in millimetres.
        /// </summary>
        public RectangleF PrintableAreaRows;

        /// <summary>
        /// Pages of the last printout.
        /// </summary>
        public int PageCount;

        public Report(ListSettingsBase settings, Options options)
        {
            Settings = settings;
            Options = options ?? new Options();
        }

        /// <summary>
        /// Space between two columns.
        /// </summary>
        public float SpaceX
        {
            get { return Settings.ColumnSpaces; }
        }

        public static float mm2point(float mm)
        {
            return ElementBase.mm2point(mm);
        }

        /// <summary>
        /// Lays out all rows and saves the PDF. A row asking for a page break, or one that does not
        /// fit, starts a new page, which repeats the column headers.
        /// </summary>
        public void Print(string path, bool open = false)
        {
            Prepare(StyleSettings());
            int page = 1;
            float y = StartPage(page);
            if (Settings.AutoSizeColumns && Options.AutosizeColumns)
                AdjustColumnWidths();
            y = PrintColumnHeaders(y);
            bool rowsOnPage = false;
            foreach (Row row in Rows)
            {
                if ((row.RequiresPageBreakBefore && rowsOnPage) || row.IsOutOfPrintArea(this, y))
                {
                    y = PrintColumnHeaders(StartPage(++page));
                    rowsOnPage = false;
                }
                y = row.PrintToBox(this, y);
                rowsOnPage = true;
            }
            PageCount = page;
            Finish(path, open);
        }

        /// <summary>
        /// The page style's settings from the list settings; texts of the options win when set.
        /// </summary>
        private Printouts.BasicStyle.BasicSettings StyleSettings()
        {
            var s = new Printouts.BasicStyle.BasicSettings
            {
                PaperKind = Settings.PaperKind,
                Landscape = Settings.Landscape,
                MarginTop = Settings.MarginTop,
                MarginLeft = Settings.MarginLeft,
                MarginBottom = Settings.MarginBottom,
                MarginRight = Settings.MarginRight,
                Title = Options.Title,
                HeaderLine1 = Options.HeaderLine1 != "" ? Options.HeaderLine1 : Settings.HeaderLine1,
                HeaderLine2 = Options.HeaderLine2 != "" ? Options.HeaderLine2 : Settings.HeaderLine2,
                HeaderColumn1 = Settings.HeaderColumn1,
                HeaderColumn2 = Settings.HeaderColumn2,
                HeaderColumn3 = Settings.HeaderColumn3,
                HeaderColumn4 = Settings.HeaderColumn4,
                HeaderColumnLineHeight = Settings.HeaderColumnLineHeight,
                HeaderImageHeight = Settings.HeaderImageHeight,
                FooterTopLeft = Settings.FooterTopLeft,
                FooterTopMiddle = Settings.FooterTopMiddle,
                FooterTopRight = Settings.FooterTopRight,
                FooterBottomLeft = Settings.FooterBottomLeft,
                FooterBottomMiddle = Settings.FooterBottomMiddle,
                FooterBottomRight = Settings.FooterBottomRight,
                FooterLineHeight = Settings.FooterLineHeight,
                FooterImageHeight = Settings.FooterImageHeight,
                TitleFont = new SerializableFont(Settings.TitleFont),
                HeadlineFont = new SerializableFont(Settings.HeaderFont),
                FooterFont = new SerializableFont(Settings.FooterFont),
                TextFont = new SerializableFont(Settings.RowFont),
            };
            if (!Options.NoLogos)
            {
                s.HeaderImageFile = Settings.HeaderImageFilename;
                s.HeaderImageLeftFile = Settings.HeaderImageLeftFilename;
                s.HeaderImageRightFile = Settings.HeaderImageRightFilename;
                s.FooterImageFile = Settings.FooterImageFilename;
            }
            return s;
        }

        /// <summary>
        /// Starts a page and returns the top of its rows' area; an unofficial list says so on top.
        /// </summary>
        private float StartPage(int page)
        {
            RectangleF free = Print(page);
            PrintableAreaRows = new RectangleF(ElementBase.point2mm(free.X), ElementBase.point2mm(free.Y),
                ElementBase.point2mm(free.Width), ElementBase.point2mm(free.Height));
            float y = PrintableAreaRows.Top;
            if (Options.Unofficial)
            {
                float h = ElementBase.point2mm(Settings.UnofficialFont.SizeInPoints) * 1.6f;
                DrawString(Settings.UnofficialString, Settings.UnofficialFont, Color.Red, StringAlignment.Center,
                    PrintableAreaRows.X, y, PrintableAreaRows.Width, h);
                y += h;
            }
            return y;
        }

        /// <summary>
        /// Spreads the width left over among the columns that allow it. Columns wider than the page
        /// throw, telling how many page-wide sections they would need.
        /// </summary>
        private void AdjustColumnWidths()
        {
            if (ColumnHeaders.Count == 0) return;
            ColumnHeaderRow header = ColumnHeaders[0];
            float total = header.WidthIncludingSpace;
            if (total > PrintableAreaRows.Width)
                throw new NoSpaceForSectionsException((int)Math.Ceiling(total / PrintableAreaRows.Width));
            List<Column> adjustable = header.Columns.FindAll(c => c.AllowWidthAdjust && c.Width > 0);
            foreach (Column c in adjustable)
                c.Width += (PrintableAreaRows.Width - total) / adjustable.Count;
        }

        private float PrintColumnHeaders(float y)
        {
            if (ColumnHeaders.Count == 0) return y;
            FillRectangle(Color.DimGray, Settings.MarginLeft, y, PrintableAreaRows.Width, Settings.ColumnHeaderHeight);
            float x = Settings.MarginLeft;
            foreach (Column c in ColumnHeaders[0].Columns)
            {
                if (c.Width <= 0) continue;
                c.Print(this, x, y);
                x += c.Width + SpaceX;
            }
            return y + Settings.ColumnHeaderHeight;
        }

        /// <summary>
        /// An outline entry of the given level for the current page.
        /// </summary>
        public void AddBookmark(int level, string text, float y)
        {
            pdf.AddBookmark(text, level, mm2point(y));
        }

        /// <summary>
        /// The font made smaller (half a point a step) until the text fits the size in points.
        /// </summary>
        public Font GetAdjustedFont(string text, Font font, SizeF size)
        {
            SizeF measured = pdf.MeasureString(text, font);
            while (font.SizeInPoints > 1 && (measured.Width > size.Width || measured.Height > size.Height))
            {
                font = new Font(font.FontFamily, font.SizeInPoints - 0.5f, font.Style, GraphicsUnit.Point);
                measured = pdf.MeasureString(text, font);
            }
            return font;
        }
    }
}
