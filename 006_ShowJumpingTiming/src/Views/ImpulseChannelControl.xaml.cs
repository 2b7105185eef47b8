/*
 * Shows the selected tournament's timestamps for one impulse channel, under a header built from
 * Description and Channel. On load it wraps the tournament's Timestamps list in a
 * ListCollectionView, filters it to entries whose Channel matches this control's Channel, and
 * binds that view to the list box. Clicking an entry passes it to the timing window, if one is
 * open, and copies its time to the clipboard.
 */
using evdaro.Competition;
using ShowJumping.Timing.Competition;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace ShowJumping.Timing.Views
{
    /// <summary>
    /// Interaction logic for ImpulseChannelControl.xaml
    /// </summary>
    public partial class ImpulseChannelControl : UserControl
    {
        /// <summary>
        /// Both are set in LayoutRoot_Loaded, and the mouse-up handler reads ap from here.
        /// </summary>
        App ap;
        Tournament ds;

        public string Channel
        {
            get { return (string)GetValue(ChannelProperty); }
            set
            {
                SetValue(ChannelProperty, value);
                // Changing the channel rebuilds the header right away, so a host that sets Channel
                // from code sees the new name at once.
                UpdateContent();
            }
        }

        public string Description
        {
            get { return (string)GetValue(DescriptionProperty); }
            set { SetValue(DescriptionProperty, value); }
        }

        public static readonly DependencyProperty ChannelProperty = DependencyProperty.Register("Channel", typeof(string), typeof(ImpulseChannelControl), new UIPropertyMetadata(""));
        public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register("Description", typeof(string), typeof(ImpulseChannelControl), new UIPropertyMetadata(""));

        public ImpulseChannelControl()
        {
            InitializeComponent();
        }

        private void LayoutRoot_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs before the App check so that the header also shows values that were set before
            // the control loaded.
            UpdateContent();

            ap = Application.Current as App;
            if (ap == null) return;

            ds = ap.Database.SelectedTournament;

            // The view works over the tournament's own list, so timestamps added to or removed
            // from that list appear here without rebinding.
            var cvs = new ListCollectionView((System.Collections.IList)ds.Timestamps);
            cvs.Filter = new Predicate<object>(cvs_Filter);

            ImpulsesListBox.ItemsSource = cvs;

            DataContext = ds;
        }

        bool cvs_Filter(object item)
        {
            var timestamp = item as Timestamp;
            // Keeps only timestamps whose channel text equals this control's Channel exactly.
            return timestamp.Channel == Channel;
        }

        void UpdateContent()
        {
            // For example, Description "Start" and Channel "3" give the header "Start (3)".
            LayoutRoot.Header = Description + " (" + Channel + ")";
        }

        private void UIElement_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            Timestamp ts = (sender as FrameworkElement).DataContext as Timestamp;
            if (ts != null)
            {
                var tw = ap.DockingManager.TimingWindow;
                if (tw != null)
                    tw.OnTimestampReceived(ts, true, false);
                // The copied text is the time at 1/1000 precision, rounded down.
                Clipboard.SetText(ts.Time.ToString(Precision.p1_1000, false, RoundingMode.RoundDown));
            }

        }
    }
}
