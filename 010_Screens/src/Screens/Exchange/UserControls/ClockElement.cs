/*
 * Shows the current time as text. It is written when the element loads and then on each tick of a
 * one-second timer, which runs only between Loaded and Unloaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Screens.Exchange.UserControls
{
    /// <summary>
    /// The current time, in Format, updated every second.
    /// </summary>
    public class ClockElement : TextBlock
    {
        public static readonly DependencyProperty FormatProperty = DependencyProperty.Register(
            "Format", typeof(string), typeof(ClockElement), new PropertyMetadata("HH:mm:ss"));

        public string Format
        {
            get { return (string)GetValue(FormatProperty); }
            set { SetValue(FormatProperty, value); }
        }

        private readonly DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };

        public ClockElement()
        {
            timer.Tick += (s, e) => Text = DateTime.Now.ToString(Format);
            // Writes the time at once so the text is not empty for the first second. A later
            // change of Format shows from the next tick.
            Loaded += (s, e) => { Text = DateTime.Now.ToString(Format); timer.Start(); };
            Unloaded += (s, e) => timer.Stop();
        }
    }
}
