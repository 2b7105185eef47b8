/*
 * Cycles through the picture files of a folder on a timer, starting again from the first picture
 * whenever Folder changes or the element loads. Restart resolves the folder and collects the
 * files. Next advances one picture and wraps around with a Finished event, and the timer drives
 * Next only while the element is loaded and has files.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace Screens.Exchange.UserControls
{
    /// <summary>
    /// The pictures of Folder (relative to the layout's XAML file) in turn, Interval seconds each;
    /// raises Finished after the last one.
    /// </summary>
    public class SlideshowElement : Image
    {
        public static readonly DependencyProperty FolderProperty = DependencyProperty.Register(
            "Folder", typeof(string), typeof(SlideshowElement), new PropertyMetadata(null, (d, e) => ((SlideshowElement)d).Restart()));

        public static readonly DependencyProperty IntervalProperty = DependencyProperty.Register(
            "Interval", typeof(double), typeof(SlideshowElement), new PropertyMetadata(5.0));

        public string Folder
        {
            get { return (string)GetValue(FolderProperty); }
            set { SetValue(FolderProperty, value); }
        }

        public double Interval
        {
            get { return (double)GetValue(IntervalProperty); }
            set { SetValue(IntervalProperty, value); }
        }

        public string XamlFilename { get; set; }

        private readonly DispatcherTimer timer = new DispatcherTimer();
        private string[] files = new string[0];
        /// <summary>
        /// -1 before the first Next, which moves it to 0.
        /// </summary>
        private int index = -1;

        public SlideshowElement()
        {
            timer.Tick += (s, e) => Next();
            Loaded += (s, e) => Restart();
            Unloaded += (s, e) => timer.Stop();
        }

        private void Restart()
        {
            timer.Stop();
            var folder = Folder;
            if (!string.IsNullOrEmpty(folder) && !Path.IsPathRooted(folder) && !string.IsNullOrEmpty(XamlFilename))
            {
                folder = Path.Combine(Path.GetDirectoryName(XamlFilename), folder);
            }

            string[] extensions = { ".png", ".jpg", ".jpeg", ".bmp", ".gif" };
            // Extensions are compared in lower case, so .JPG counts; sorting by path sets the show
            // order.
            files = !string.IsNullOrEmpty(folder) && Directory.Exists(folder)
                ? Directory.GetFiles(folder).Where(f => extensions.Contains(Path.GetExtension(f).ToLowerInvariant())).OrderBy(f => f).ToArray()
                : new string[0];
            index = -1;
            Next();
            // Interval is read only here, so a later change takes effect at the next Restart; zero
            // or less falls back to 5 seconds.
            timer.Interval = TimeSpan.FromSeconds(Interval > 0 ? Interval : 5);
            // A Folder change before the element loads lands here too; the timer then waits for
            // Loaded, which calls Restart again.
            if (files.Length > 0 && IsLoaded)
            {
                timer.Start();
            }
        }

        private void Next()
        {
            if (files.Length == 0)
            {
                Source = null;
                return;
            }

            index++;
            // With three files, Restart shows index 0 and two ticks show 1 and 2. The third tick
            // takes index to 3, which wraps to 0, raises Finished and shows the first picture
            // again.
            if (index >= files.Length)
            {
                index = 0;
                BaseWindow.RaiseFinished(this);
            }

            Source = new BitmapImage(new Uri(Path.GetFullPath(files[index])));
        }
    }
}
