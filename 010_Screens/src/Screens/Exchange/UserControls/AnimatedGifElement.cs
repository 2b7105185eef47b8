/*
 * Plays an animated GIF by decoding all of its frames once whenever Filename changes, then letting
 * a dispatcher timer move Source to the next frame on each tick. A missing file clears the image,
 * a single-frame file is shown still, and unloading stops the timer.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace Screens.Exchange.UserControls
{
    /// <summary>
    /// Animated GIF of a layout: its frames are shown in turn (100 ms each).
    /// </summary>
    public class AnimatedGifElement : ImageElement
    {
        private readonly DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(100) };
        private BitmapFrame[] frames = new BitmapFrame[0];
        private int frame;

        public AnimatedGifElement()
        {
            timer.Tick += (s, e) =>
            {
                // Guards the modulo below against dividing by zero when no file is loaded.
                if (frames.Length > 0)
                {
                    // The modulo wraps back to the start: with 3 frames, the index runs 0, 1, 2,
                    // 0.
                    frame = (frame + 1) % frames.Length;
                    Source = frames[frame];
                }
            };
            Unloaded += (s, e) => timer.Stop();
        }

        protected override void OnFilenameChanged()
        {
            // Stopped first so that a missing file or a single-frame GIF leaves no timer running.
            timer.Stop();
            var file = FullFilename(Filename);
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
            {
                frames = new BitmapFrame[0];
                Source = null;
                return;
            }

            // OnLoad decodes the whole file now, so the file is not held open once the frames are
            // copied.
            var decoder = new GifBitmapDecoder(new Uri(Path.GetFullPath(file)), BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            frames = new BitmapFrame[decoder.Frames.Count];
            decoder.Frames.CopyTo(frames, 0);
            frame = 0;
            Source = frames.Length > 0 ? frames[0] : null;
            // One frame needs no animation, so the timer starts only for two or more.
            if (frames.Length > 1)
            {
                timer.Start();
            }
        }
    }
}
