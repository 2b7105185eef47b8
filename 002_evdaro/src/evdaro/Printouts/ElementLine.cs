/*
 * Draws a straight line from the top-left to the bottom-right corner of its rectangle, so corners
 * with the same Y give a horizontal line. strength is the pen width and color the pen colour.
 */
using System.Drawing;

namespace evdaro.Printouts
{
    public class ElementLine : ElementBase
    {
        float strength;
        Color color;
        public ElementLine(BaseStyle parent, int page, double strength, Color color, PointF topleft, int offsetL, int offsetT, 
            PointF bottomRight, int offsetR, int offsetB, enumVisibleOnPages visibility) : 
            base(parent,  page,  topleft,  offsetL,  offsetT,  bottomRight,  offsetR, offsetB, visibility)
        {
            this.color = color;
            this.strength = (float)strength;
        }
        public override void Draw()
        {
            if (!visible) return;
            base.Draw();
            parent.pdf.DrawLine(new Pen(color, strength), RectPoint.Location, new PointF(RectPoint.X + RectPoint.Width, RectPoint.Y + RectPoint.Height));
        }
    }
}
