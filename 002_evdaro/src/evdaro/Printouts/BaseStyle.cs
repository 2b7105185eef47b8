/*
 * Lays out one PDF page as a tree of elements. The style is the root element: it spans the page
 * rectangle, converted to millimetres and inset by the margins. Every element built with it as
 * parent adds itself to elements. PrintPage records the texts holding page, time, date and license
 * placeholders, applies PlaceholderReplacements, draws every element and empties the list, so the
 * caller builds and prints each page in turn. Settings and DrawableSpace must be set before
 * PrintPage is called, and sf is shared with the elements, which change it while they draw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using C1.C1Pdf;
using System.Windows.Forms;

namespace evdaro.Printouts
{
    public abstract class BaseStyle : ElementBase
    {
        public StringFormat sf;
        public C1PdfDocument pdf;
        public ElementFreespace DrawableSpace;
        public ElementText PageElement;
        public ElementText CreationDateElement;
        public ElementText CreationTimeElement;
        public ElementText LicenseElement;
        public BaseSettings Settings;
        public List<ElementBase> elements = new List<ElementBase>();
        public Dictionary<string, string> PlaceholderReplacements = new Dictionary<string, string>();

        /// <summary>
        /// Null is passed as parent, so the root does not register itself. The right and bottom
        /// margins are negated to pull that corner inward. With a 595 x 842 point page at the
        /// origin and 10 mm margins, the rectangle runs from (10, 10) to about (200, 287) mm.
        /// </summary>
        public BaseStyle(C1PdfDocument pdf, int page, int marginTop, int marginLeft, int marginBottom, int marginRight) :
            base(null, page,
                point2mm(new PointF(pdf.PageRectangle.X, pdf.PageRectangle.Y)),
                marginLeft, marginTop,
                point2mm(new PointF(pdf.PageRectangle.X + pdf.PageRectangle.Width, pdf.PageRectangle.Y + pdf.PageRectangle.Height)),
                -marginRight, -marginBottom, enumVisibleOnPages.AllPages)
        {
            sf = new StringFormat();
            sf.LineAlignment = StringAlignment.Center;
            sf.Trimming = StringTrimming.Character;
            sf.FormatFlags = StringFormatFlags.FitBlackBox | StringFormatFlags.NoWrap | StringFormatFlags.LineLimit;
            this.pdf = pdf;
        }

        public virtual RectangleF PrintPage(int page)
        {
            foreach (ElementBase e in elements)
            {
                // The type must match exactly, so subclasses of ElementText are not scanned. When
                // several texts hold the same placeholder, the last one wins.
                if (e.GetType() == typeof(ElementText))
                {
                    ElementText et = (ElementText)e;
                    if (et.Text.Contains("{PAGE}") || et.Text.Contains("{SITE}"))
                        PageElement = (ElementText)e;
                    if (et.Text.Contains("{CURRENTTIME}") || et.Text.Contains("{AKTUELLE_ZEIT}"))
                        CreationTimeElement = (ElementText)e;
                    if (et.Text.Contains("{CURRENTDATE}") || et.Text.Contains("{AKTUELLES_DATUM}"))
                        CreationDateElement = (ElementText)e;
                    if (et.Text.Contains("{LICENSE}") || et.Text.Contains("{LIZENZ}"))
                        LicenseElement = (ElementText)e;
                    foreach (var r in PlaceholderReplacements)
                    {
                        if (et.Text.Contains("{" + r.Key + "}"))
                        {
                            et.Text = et.Text.Replace("{" + r.Key + "}", r.Value);
                        }
                    }
                }
            }

            pdf.Landscape = Settings.Landscape;

            // Page 1 draws on the page the document already holds, and every later page number
            // adds a page.
            if (page != 1) pdf.NewPage();

                foreach (ElementBase e in elements)
                    e.Draw();
            elements.Clear();
            return DrawableSpace.RectPoint;
        }


        public void AddElement(ElementBase element)
        {
            elements.Add(element);
        }
       
    }
}
