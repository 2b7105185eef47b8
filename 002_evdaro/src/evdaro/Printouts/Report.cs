/*
 * Drives a PDF printout. Prepare creates the C1PdfDocument and the page style, and the caller then
 * calls Print once per page in order, adding any extra content with the helpers below. Finish
 * fills the page, time and date placeholders on every page, saves the file and may open it. The
 * helpers take millimetres and convert them to PDF points with ElementBase.mm2point.
 * SerializableColor, SerializableFont and the editor and converter classes keep colours and fonts
 * as plain values and let them be edited in a property grid.
 */
using System;
using System.Drawing;
using C1.C1Pdf;
using System.Drawing.Printing;
using System.Diagnostics;
using System.Drawing.Design;
using System.Windows.Forms;
using System.ComponentModel;

namespace evdaro.Printouts
{
    public class Report
    {
        protected C1PdfDocument pdf;
   
        protected BaseStyle printStyle;
        public enum enumStyle { evdaro, Custom, Blank }
        /// <summary>
        /// evdaro and Blank both build a BasicStyle. Custom creates no style here, so printStyle
        /// keeps whatever it held before. The settings are cast with as, which gives null when they
        /// are not BasicSettings.
        /// </summary>
        public void Prepare(enumStyle style, PaperKind paper, bool landscape, BaseSettings settings)
        {
            pdf = new C1PdfDocument(paper, landscape);
            pdf.FontType = FontTypeEnum.Embedded;
            pdf.ImageQuality = ImageQualityEnum.High;
            pdf.Compression = CompressionEnum.BestCompression;
            pdf.DocumentInfo.Creator = "evdaro Pdf Printout Framework";
            pdf.DocumentInfo.Producer = "ShowJumping";
            switch (style)
            {
                case enumStyle.evdaro:
                    printStyle = new evdaro.Printouts.BasicStyle.BasicStyle(pdf, settings as evdaro.Printouts.BasicStyle.BasicSettings);
                    break;
                case enumStyle.Custom:
                    break;
                case enumStyle.Blank:
                    printStyle = new evdaro.Printouts.BasicStyle.BasicStyle(pdf, settings as evdaro.Printouts.BasicStyle.BasicSettings);
                    break;
            }
        }
        /// <summary>
        /// Takes the paper size and orientation from the settings and always uses the evdaro style.
        /// </summary>
        public void Prepare(BaseSettings settings)
        {
            Prepare(enumStyle.evdaro, settings.PaperKind, settings.Landscape, settings);
        }
        
        /// <summary>
        /// Returns, in points, the free content rectangle of the page just printed.
        /// </summary>
        public RectangleF Print(int page)
        {
            return printStyle.PrintPage(page);
        }

        /// <summary>
        /// Runs after all pages are printed. The remembered elements are the ones from the last
        /// printed page, and each is redrawn on every page by moving CurrentPage. Each page starts
        /// again from the template text saved before the loop.
        /// </summary>
        public virtual void Finish(string path, bool open)
        {
            if (printStyle.PageElement != null)
            {
                string pageText = printStyle.PageElement.Text;
                for (int i = 0; i < pdf.Pages.Count; i++)
                {
                    pdf.CurrentPage = i;
                    // Both the {SITE} and {PAGE} spellings are filled. With three pages, page 2
                    // turns "{PAGE} / {PAGES}" into "2 / 3".
                    printStyle.PageElement.Text = pageText.Replace("{SITE}", (i + 1).ToString()).Replace("{SITES}", pdf.Pages.Count.ToString());
                    printStyle.PageElement.Text = printStyle.PageElement.Text.Replace("{PAGE}", (i + 1).ToString()).Replace("{PAGES}", pdf.Pages.Count.ToString());
                    // Draw only goes through once no placeholder remains.
                    printStyle.PageElement.Draw();
                }
            }
            if (printStyle.CreationTimeElement != null)
            {
                string timeText = printStyle.CreationTimeElement.Text;
                for (int i = 0; i < pdf.Pages.Count; i++)
                {
                    pdf.CurrentPage = i;
                    // {CURRENTTIME} gets the long time and {AKTUELLE_ZEIT} the short time.
                    // DateTime.Now is read on each page, so the seconds can differ between pages.
                    printStyle.CreationTimeElement.Text = timeText.Replace("{CURRENTTIME}", DateTime.Now.ToLongTimeString());
                    printStyle.CreationTimeElement.Text = printStyle.CreationTimeElement.Text.Replace("{AKTUELLE_ZEIT}", DateTime.Now.ToShortTimeString());
                    printStyle.CreationTimeElement.Draw();
                }
            }
            if (printStyle.CreationDateElement != null)
            {
                string dateText = printStyle.CreationDateElement.Text;
                for (int i = 0; i < pdf.Pages.Count; i++)
                {
                    pdf.CurrentPage = i;
                    // The date loop starts from the element's current text, which already has the
                    // time filled in when both placeholders share one element.
                    printStyle.CreationDateElement.Text = dateText.Replace("{AKTUELLES_DATUM}", DateTime.Now.ToShortDateString());
                    printStyle.CreationDateElement.Text = printStyle.CreationDateElement.Text.Replace("{CURRENTDATE}", DateTime.Now.ToShortDateString());
                    printStyle.CreationDateElement.Draw();
                }
            }

            pdf.Save(path);
            // Process.Start on a file path opens the file with the program associated with its
            // type.
            if (open)
                Process.Start(path);
        }
        /// <summary>
        /// Coordinates are in millimetres and converted to points; strength goes to the pen
        /// unconverted.
        /// </summary>
        public void DrawLine(Color color, float strength,
            float x1, float y1, float x2, float y2)
        {
            pdf.DrawLine(new Pen(color, strength),
                ElementBase.mm2point(x1), ElementBase.mm2point(y1), ElementBase.mm2point(x2), ElementBase.mm2point(y2));
        }
        public void DrawRectangle(Color color, float strength,
            float x1, float y1, float w, float h)
        {
            pdf.DrawRectangle(new Pen(color, strength),
                new RectangleF(ElementBase.mm2point(x1), ElementBase.mm2point(y1),
                ElementBase.mm2point(w), ElementBase.mm2point(h)));
        }
        public void DrawString(string text, Font f,
            Color c, StringAlignment alignment, float x, float y, float w, float h)
        {
            printStyle.sf.Alignment = alignment;
            pdf.DrawString(text, f, new SolidBrush(c),
                new RectangleF(ElementBase.mm2point(x), ElementBase.mm2point(y),
                    ElementBase.mm2point(w), ElementBase.mm2point(h))
                , printStyle.sf);
        }
        public void DrawString(string text, Font f,
            Color c, StringAlignment alignment, float x, float y, float w, float h, FontStyle style)
        {
            printStyle.sf.Alignment = alignment;
            Font font = new Font(f, style);
            pdf.DrawString(text, font, new SolidBrush(c),
                new RectangleF(ElementBase.mm2point(x), ElementBase.mm2point(y),
                    ElementBase.mm2point(w), ElementBase.mm2point(h))
                , printStyle.sf);
        }
        public void FillRectangle(Color c, float x, float y, float w, float h)
        {
            pdf.FillRectangle(new SolidBrush(c), new RectangleF(ElementBase.mm2point(x), ElementBase.mm2point(y),
                    ElementBase.mm2point(w), ElementBase.mm2point(h)));
        }
        /// <summary>
        /// The corner size is given in points and not converted, so 4 x 4 stays fixed whatever the
        /// rectangle size.
        /// </summary>
        public void RoundedRectangle(Color c, float x, float y, float w, float h)
        {
            pdf.FillRectangle(new SolidBrush(c), new RectangleF(ElementBase.mm2point(x), ElementBase.mm2point(y),
                    ElementBase.mm2point(w), ElementBase.mm2point(h)), new SizeF(4F, 4F));
        }
        public void RoundedRectangleSmaller(Color c, float x, float y, float w, float h)
        {
            pdf.FillRectangle(new SolidBrush(c), new RectangleF(ElementBase.mm2point(x), ElementBase.mm2point(y),
                    ElementBase.mm2point(w), ElementBase.mm2point(h)), new SizeF(2F, 2F));
        }
        /// <summary>
        /// Fills the left half with rounded corners, then a square-cornered block from a quarter of
        /// the width to the full width, which covers the right-hand rounding. With w = 40 mm, the
        /// rounded part spans 0 to 20 mm and the block 10 to 40 mm, so only the left corners look
        /// round.
        /// </summary>
        public void RoundedRectangleLeftSide(Color c, float x, float y, float w, float h)
        {
            pdf.FillRectangle(new SolidBrush(c), new RectangleF(ElementBase.mm2point(x), ElementBase.mm2point(y),
                    ElementBase.mm2point(w / 2), ElementBase.mm2point(h)), new SizeF(6F, 6F));
            pdf.FillRectangle(new SolidBrush(c), new RectangleF(ElementBase.mm2point(x + (w / 4)), ElementBase.mm2point(y),
                    ElementBase.mm2point(3 * w / 4), ElementBase.mm2point(h)));
        }

    }
    /// <summary>
    /// Keeps a colour as its ARGB integer for serialization. ToColor builds the Color on first use
    /// and caches it, so later changes to color are not seen.
    /// </summary>
    public class SerializableColor
    {
        public int color;
        Color _color = Color.Empty;
        public SerializableColor(Color c)
        {
            color = c.ToArgb();
        }
        public SerializableColor()
        {
        }
        public Color ToColor()
        {
            if (_color == Color.Empty) _color = Color.FromArgb(color);
            return _color;
        }
    }

    /// <summary>
    /// Keeps a font as family name, size and style for serialization. ToFont builds and caches the
    /// Font on its first call, so later changes to the properties do not affect it.
    /// </summary>
    public class SerializableFont
    {
        string _fontFamily;

        public string FontFamily
        {
            get { return _fontFamily; }
            set { _fontFamily = value; }
        }
        public float size;

        public float Size
        {
            get { return size; }
            set { size = value; }
        }
        public FontStyle style;

        public FontStyle Style
        {
            get { return style; }
            set { style = value; }
        }
        Font _font;
        public SerializableFont(Font f)
        {
            _fontFamily = f.FontFamily.Name;
            size = f.Size;
            style = f.Style;
        }
        public SerializableFont() {}
        public Font ToFont()
        {
            if (_font == null) _font = new Font(_fontFamily, size, style);
            return _font;
        }
    }

    /// <summary>
    /// Opens a modal font dialog preset with the current font. OK returns a new SerializableFont
    /// built from the chosen font, and cancel returns the original value unchanged.
    /// </summary>
    public class SerializableFontEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            FontDialog fd = new FontDialog();
            fd.Font = ((SerializableFont)value).ToFont();
            if (fd.ShowDialog() == DialogResult.OK)
            {
                return new SerializableFont(fd.Font);
            }
            else return value;
        }
        public override void PaintValue(PaintValueEventArgs e)
        {
            base.PaintValue(e);
        }
    }

    /// <summary>
    /// Extends FontConverter for SerializableFont. Converting one to a string gives "family, size,
    /// style", such as "Comic Sans MS, 12, Italic", and every other case goes to the base
    /// converter.
    /// </summary>
    public class SerializableFontConverter : FontConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(SerializableFont)) return true;
            return base.CanConvertTo(context, destinationType);
        }
        

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                if (value is SerializableFont)
                {
                    SerializableFont font = (SerializableFont)value;
                    return font.FontFamily + ", " + font.Size.ToString() + ", " + font.Style.ToString();
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
