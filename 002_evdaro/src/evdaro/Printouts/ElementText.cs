/*
 * Draws one text in its point rectangle with the given font, colour and alignment, through the
 * style's shared StringFormat.
 */
using System;
using System.Linq;
using System.Drawing;

namespace evdaro.Printouts
{
    public class ElementText : ElementBase
    {
        public string Text;
        public StringAlignment alignment;
        public Font font;
        public Color color;

        public ElementText(BaseStyle parent, int page, 
            string text, 
            PointF topleft, int offsetL, int offsetT, 
            PointF bottomRight, int offsetR, int offsetB, 
            StringAlignment alignment, Font font, Color color, enumVisibleOnPages visibility) : 
            base(parent,  page,  topleft,  offsetL,  offsetT,  bottomRight,  offsetR, offsetB, visibility)
        {
            Text = text;
            this.alignment = alignment;
            this.font = font;
            this.color = color;
        }
        public override void Draw()
        {
            if (!visible) return;
            // Texts that still hold a page, time, date or license placeholder are skipped, because
            // PrintPage draws before those values exist. Report.Finish fills them in page by page
            // and then calls Draw again.
            if (Text.Contains("{PAGE}") || Text.Contains("{SITE}") || 
                Text.Contains("{CURRENTTIME}") || Text.Contains("{AKTUELLE_ZEIT}") ||
                Text.Contains("{CURRENTDATE}") || Text.Contains("{AKTUELLES_DATUM}") ||
                Text.Contains("{LICENSE}") || Text.Contains("{LIZENZ}")
                ) return;
            base.Draw();

            // The Alignment set on the shared sf stays in place for later users. LineAlignment
            // keeps the Center set in BaseStyle unless another element changed it.
            parent.sf.Alignment = alignment;
            parent.pdf.DrawString(Text, font, new SolidBrush(color), RectPoint,
                parent.sf);
        }
    }
}
