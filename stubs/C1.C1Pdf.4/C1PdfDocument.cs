// Stand-in for ComponentOne C1Pdf (C1.C1Pdf.C1PdfDocument): the members the evdaro printouts call,
// drawn through PDFsharp 6 so that real PDF files are written. Coordinates are points from the
// top-left corner of the current page, as in C1Pdf.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace C1.C1Pdf
{
    public enum FontTypeEnum { Standard, TrueType, Embedded }
    public enum ImageQualityEnum { Low, Medium, Default, High }
    public enum CompressionEnum { None, BestSpeed, Default, BestCompression }
    public enum ImageSizeModeEnum { Clip, Stretch, Scale }

    public class DocumentInfo
    {
        public string Title { get; set; }
        public string Author { get; set; }
        public string Creator { get; set; }
        public string Producer { get; set; }
    }

    public class PageCollection
    {
        internal readonly List<PdfPage> List = new List<PdfPage>();
        public int Count => List.Count;
    }

    public class C1PdfDocument
    {
        readonly PdfDocument _doc = new PdfDocument();
        readonly PaperKind _paper;
        XGraphics _gfx;
        int _current;
        readonly Dictionary<string, XFont> _fonts = new Dictionary<string, XFont>();

        /// <summary>
        /// FontType and ImageQuality are stored but never read in this stub, while the library uses
        /// them for how fonts are stored and pictures encoded; Compression only switches
        /// content-stream compression on or off in Save.
        /// </summary>
        public FontTypeEnum FontType { get; set; }
        public ImageQualityEnum ImageQuality { get; set; }
        public CompressionEnum Compression { get; set; }
        public DocumentInfo DocumentInfo { get; } = new DocumentInfo();
        public PageCollection Pages { get; } = new PageCollection();
        /// <summary>Orientation of the pages started from now on.</summary>
        public bool Landscape { get; set; }

        public C1PdfDocument(PaperKind paperKind, bool landscape)
        {
            FontResolver.Register();
            _paper = paperKind;
            Landscape = landscape;
            NewPage();
        }

        public void NewPage()
        {
            var page = _doc.AddPage();
            // Any other paper kind gives an A4 page here, whereas the library sizes the page for
            // each PaperKind it is handed.
            page.Size = _paper == PaperKind.A3 ? PageSize.A3 : _paper == PaperKind.A5 ? PageSize.A5
                : _paper == PaperKind.Letter ? PageSize.Letter : _paper == PaperKind.Legal ? PageSize.Legal : PageSize.A4;
            page.Orientation = Landscape ? PageOrientation.Landscape : PageOrientation.Portrait;
            Pages.List.Add(page);
            CurrentPage = Pages.Count - 1;
        }

        /// <summary>Index of the page drawn on; drawing on an earlier page adds to its content.</summary>
        public int CurrentPage
        {
            get => _current;
            set
            {
                _gfx?.Dispose();
                _gfx = null;
                _current = value;
            }
        }

        XGraphics G => _gfx ?? (_gfx = XGraphics.FromPdfPage(Pages.List[_current], XGraphicsPdfPageOptions.Append));

        public RectangleF PageRectangle
        {
            get
            {
                var p = Pages.List[_current];
                return new RectangleF(0, 0, (float)p.Width.Point, (float)p.Height.Point);
            }
        }

        XFont ToXFont(Font font)
        {
            var style = (font.Bold ? XFontStyleEx.Bold : 0) | (font.Italic ? XFontStyleEx.Italic : 0);
            string key = font.Name + font.SizeInPoints + style;
            if (!_fonts.TryGetValue(key, out var f))
                _fonts[key] = f = new XFont(font.Name, font.SizeInPoints, style, new XPdfFontOptions(PdfFontEncoding.WinAnsi));
            return f;
        }

        static XColor ToXColor(Color c) => XColor.FromArgb(c.A, c.R, c.G, c.B);
        static XBrush ToXBrush(Brush b) => new XSolidBrush(ToXColor(b is SolidBrush sb ? sb.Color : Color.Black));
        static XPen ToXPen(Pen p) => new XPen(ToXColor(p.Color), p.Width);
        static XRect ToXRect(RectangleF r) => new XRect(r.X, r.Y, r.Width, r.Height);

        public void DrawString(string text, Font font, Brush brush, RectangleF rc, StringFormat sf)
        {
            var format = new XStringFormat
            {
                Alignment = (XStringAlignment)(int)sf.Alignment,
                LineAlignment = (XLineAlignment)(int)sf.LineAlignment,
            };
            G.DrawString(text ?? "", ToXFont(font), ToXBrush(brush), ToXRect(rc), format);
        }

        public SizeF MeasureString(string text, Font font)
        {
            var s = G.MeasureString(text ?? "", ToXFont(font));
            return new SizeF((float)s.Width, (float)s.Height);
        }

        public void DrawLine(Pen pen, float x1, float y1, float x2, float y2) => G.DrawLine(ToXPen(pen), x1, y1, x2, y2);
        public void DrawLine(Pen pen, PointF pt1, PointF pt2) => DrawLine(pen, pt1.X, pt1.Y, pt2.X, pt2.Y);
        public void DrawRectangle(Pen pen, RectangleF rc) => G.DrawRectangle(ToXPen(pen), ToXRect(rc));
        public void FillRectangle(Brush brush, RectangleF rc) => G.DrawRectangle(ToXBrush(brush), ToXRect(rc));
        public void FillRectangle(Brush brush, RectangleF rc, SizeF corners) =>
            G.DrawRoundedRectangle(ToXBrush(brush), ToXRect(rc), new XSize(corners.Width * 2, corners.Height * 2));

        /// <summary>Scale keeps the picture's proportions inside rc; Stretch fills rc; Clip draws it at its own size.</summary>
        public void DrawImage(Image img, RectangleF rc, ContentAlignment align, ImageSizeModeEnum mode)
        {
            var ms = new MemoryStream();
            img.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
            ms.Position = 0;
            var x = XImage.FromStream(ms);
            // The align argument is never read, so every picture is centred in rc, while the
            // library places it by the ContentAlignment given.
            double w = rc.Width, h = rc.Height;
            if (mode == ImageSizeModeEnum.Scale)
            {
                double f = Math.Min(rc.Width / x.PointWidth, rc.Height / x.PointHeight);
                w = x.PointWidth * f;
                h = x.PointHeight * f;
            }
            else if (mode == ImageSizeModeEnum.Clip)
            {
                w = x.PointWidth;
                h = x.PointHeight;
            }
            // Middle alignment centres the picture in rc.
            G.DrawImage(x, rc.X + (rc.Width - w) / 2, rc.Y + (rc.Height - h) / 2, w, h);
        }

        /// <summary>An outline entry for the current page; level 0 is the top level.</summary>
        public void AddBookmark(string text, int level, double y)
        {
            var outlines = _doc.Outlines;
            for (int i = 0; i < level && outlines.Count > 0; i++)
                outlines = outlines[outlines.Count - 1].Outlines;
            outlines.Add(text, Pages.List[_current], true);
        }

        public void Save(string fileName)
        {
            CurrentPage = _current;
            // Only Title and Creator reach the file, so Author and Producer set on DocumentInfo
            // are dropped here, while the library writes them.
            _doc.Info.Title = DocumentInfo.Title ?? "";
            _doc.Info.Creator = DocumentInfo.Creator ?? "";
            _doc.Options.CompressContentStreams = Compression != CompressionEnum.None;
            _doc.Save(fileName);
        }
    }
}
