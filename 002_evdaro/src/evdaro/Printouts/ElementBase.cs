/*
 * Base of every printable element. It stores a rectangle as two corners in millimetres plus
 * integer offsets, works out the millimetre and point rectangles once at construction, and
 * registers itself with its parent style, which draws it later. Visibility is fixed at
 * construction from the page number, so elements are built afresh for each page. Subclasses
 * override Draw and return early when not visible.
 */
using System.Drawing;

namespace evdaro.Printouts
{
    public abstract class ElementBase
    {
        public enum enumVisibleOnPages {AllPages, FirstPageOnly, AllButFirstPage};
        public string name;
        public PointF TopLeft;
        public int TopLeftOffsetX;
        public int TopLeftOffsetY;
        public PointF BottomRight;
        public int BottomRightOffsetX;
        public int BottomRightOffsetY;
        public RectangleF RectMillimeter;
        public RectangleF RectPoint;
        protected bool visible = false;
        protected BaseStyle parent;

        public ElementBase(BaseStyle parent, int page, PointF topleft, int offsetL, int offsetT, PointF bottomRight, int offsetR, int offsetB, enumVisibleOnPages visibility)
        {
            this.parent = parent;
            // Registering before the corners are set does no harm, because drawing only happens
            // later in PrintPage.
            if (parent != null) parent.AddElement(this);
            // visible starts false, so for example FirstPageOnly on page 2 leaves the element
            // hidden.
            switch (visibility)
            {
                case enumVisibleOnPages.AllPages:
                    visible = true;
                    break;
                case enumVisibleOnPages.AllButFirstPage:
                    if (page > 1) visible = true;
                    break;
                case enumVisibleOnPages.FirstPageOnly:
                    if (page == 1) visible = true;
                    break;
            }
            TopLeft = topleft;
            TopLeftOffsetX = offsetL;
            TopLeftOffsetY = offsetT;
            BottomRight = bottomRight;
            BottomRightOffsetX = offsetR;
            BottomRightOffsetY = offsetB;
            RecalculatePoints();
        }

        public PointF BottomLeft
        {
            get { return new PointF(TopLeft.X, TopLeft.Y + RectMillimeter.Height); }
        }

        public PointF TopRight
        {
            get { return new PointF(TopLeft.X + RectMillimeter.Width, TopLeft.Y); }
        }

        public virtual void Draw() {}

        /// <summary>
        /// Offsets are added only for visible elements, and they are added again on every call; the
        /// constructor calls this once. A hidden element keeps its unshifted corners.
        /// </summary>
        protected void RecalculatePoints()
        {
            if (visible)
            {
                TopLeft = new PointF(TopLeft.X + TopLeftOffsetX, TopLeft.Y + TopLeftOffsetY);
                BottomRight = new PointF(BottomRight.X + BottomRightOffsetX, BottomRight.Y + BottomRightOffsetY);
            }
            RectMillimeter = new RectangleF(TopLeft.X, TopLeft.Y, BottomRight.X - TopLeft.X, BottomRight.Y - TopLeft.Y);
            RectPoint = new RectangleF(mm2point(RectMillimeter.X),
                                            mm2point(RectMillimeter.Y),
                                            mm2point(RectMillimeter.Width),
                                            mm2point(RectMillimeter.Height));
        }
        /// <summary>
        /// A point is 1/72 inch, which is 25.4 / 72 ≈ 0.3528 mm, so 10 mm gives about 28.35 points.
        /// </summary>
        public static float mm2point(float mm)
        {
            return (float)(mm / 0.352777778);
        }
        public static float point2mm(float point)
        {
            return (float)(point * 0.352777778);
        }
        
        public static PointF point2mm(PointF point)
        {
            return new PointF((float)(point.X * 0.352777778), (float)(point.Y * 0.352777778));
        }
        public bool Visible
        {
            get { return visible; }
        }
 
    }
}
