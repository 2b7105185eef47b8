using System.Drawing;

namespace evdaro.Properties
{
    /// <summary>
    /// The pictures of the wait screens (Standby, StandbyEvrera). The original bitmaps are not in
    /// the repository: each is a blank white placeholder of the size the screens lay out.
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap dtd
        {
            get { return Blank(400, 200); }
        }

        internal static Bitmap dth
        {
            get { return Blank(400, 200); }
        }

        private static Bitmap Blank(int width, int height)
        {
            var bitmap = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(bitmap))
                g.Clear(Color.White);
            return bitmap;
        }
    }
}
