using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ScreensServer.Presentation
{
    /// <summary>
    /// Undoes the Windows display scaling for its child, so that one layout pixel is one screen
    /// pixel.
    /// </summary>
    public class DisableHighDpiDecorator : Decorator
    {
        public DisableHighDpiDecorator()
        {
            Loaded += (s, e) =>
            {
                var source = PresentationSource.FromVisual(this);
                if (source?.CompositionTarget != null)
                {
                    var m = source.CompositionTarget.TransformFromDevice;
                    LayoutTransform = new ScaleTransform(m.M11, m.M22);
                }
            };
        }
    }
}
