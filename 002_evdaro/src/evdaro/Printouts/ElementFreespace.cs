/*
 * Marks an empty rectangle and draws nothing. It is always visible, so its offsets apply, and
 * BaseStyle.PrintPage returns its point rectangle as the space left for content.
 */
using System.Drawing;

namespace evdaro.Printouts
{
    public class ElementFreespace : ElementBase
    {
        public ElementFreespace(BaseStyle parent, int page, PointF topleft, int offsetL, int offsetT, PointF bottomRight, int offsetR, int offsetB) : 
            base(parent,  page,  topleft,  offsetL,  offsetT,  bottomRight,  offsetR, offsetB, ElementBase.enumVisibleOnPages.AllPages)
        {

        }
    }
}
