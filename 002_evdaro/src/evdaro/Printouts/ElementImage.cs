/*
 * Draws an image file scaled into the element's point rectangle and centred. Draw skips hidden
 * elements, an empty path, and a path that names no existing file.
 */
using System.Drawing;
using System.Windows.Forms;

namespace evdaro.Printouts
{
    public class ElementImage : ElementBase
    {
        public string FileLocation;

        public ElementImage(BaseStyle parent, int page, string file, PointF topleft, int offsetL, int offsetT, PointF bottomRight, int offsetR, int offsetB, enumVisibleOnPages visibility) : 
            base(parent,  page,  topleft,  offsetL,  offsetT,  bottomRight,  offsetR, offsetB, visibility)
        {
            FileLocation = file;
        }
        public override void Draw()
        {
            if (!visible) return;
            base.Draw();
            if (FileLocation == "" || !System.IO.File.Exists(FileLocation)) 
                return;
            // A new Bitmap is read from disk on every Draw call.
            parent.pdf.DrawImage(new Bitmap(FileLocation), base.RectPoint, ContentAlignment.MiddleCenter, C1.C1Pdf.ImageSizeModeEnum.Scale);
        }
    }
}
