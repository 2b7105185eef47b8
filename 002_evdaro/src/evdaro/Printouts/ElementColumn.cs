/*
 * Draws a column caption that may span several lines. Text is split at <br>, and each line gets
 * its own band of HeaderColumnLineHeight millimetres, stacked down from the element's top. A line
 * starting with {Bold} is drawn in a bold copy of the font. The band height is read from
 * parent.Settings, which must be a BasicSettings or the cast throws.
 */
using System;
using System.Drawing;

namespace evdaro.Printouts
{
    public class ElementColumn : ElementBase
    {
        public string Text;
        public StringAlignment alignment;
        public Font font;
        public Color color;

        public ElementColumn(BaseStyle parent, int page, 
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
            base.Draw();
            // Alignment is left set on the shared format after drawing, while LineAlignment is
            // saved here and put back below.
            parent.sf.Alignment = this.alignment;
            StringAlignment tempAlignment = parent.sf.LineAlignment;
            parent.sf.LineAlignment = StringAlignment.Center;
            bool restoreNoClip = false;
            if ((parent.sf.FormatFlags & StringFormatFlags.NoClip) != parent.sf.FormatFlags)
            {
                parent.sf.FormatFlags |= StringFormatFlags.NoClip;
                restoreNoClip = true;
            }
            string[] lines = Text.Split(new string[] { "<br>" }, StringSplitOptions.None);
            BasicStyle.BasicSettings set = (BasicStyle.BasicSettings)parent.Settings;
            for (int i = 0; i < lines.Length; i++)
            {
                // Line i starts i band heights below the top. With 3 mm bands, the third line (i =
                // 2) starts about 17 points down, and bands may reach past RectPoint's height.
                RectangleF rect = new RectangleF(RectPoint.X, RectPoint.Y + i * mm2point(set.HeaderColumnLineHeight), RectPoint.Width, mm2point(set.HeaderColumnLineHeight));
                if (lines[i].StartsWith("{Bold}"))
                {
                    // Replace removes every {Bold} in the line, not just the leading one.
                    lines[i] = lines[i].Replace("{Bold}", "");
                    parent.pdf.DrawString(lines[i],
                    new Font(font, FontStyle.Bold),
                    new SolidBrush(color),
                    rect, parent.sf);
                }
                else
                {
                    parent.pdf.DrawString(lines[i],
                font,
                new SolidBrush(color),
                rect, parent.sf);
                }
            }
            parent.sf.LineAlignment = tempAlignment;
            if (restoreNoClip)
            {
                parent.sf.FormatFlags |= StringFormatFlags.NoClip;
            }
        }
    }
}
