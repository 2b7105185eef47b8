/*
 * Shows log entries from a Logging instance in a list, newest first, and filters them by severity.
 * OnOpened binds a fresh collection to the list box and subscribes to the log's LogOccured event,
 * falling back to the default log; OnClosed unsubscribes, and the docking panel calls the two when
 * it shows and closes the view. The checkboxes set three flags that the collection view's filter
 * reads, and double-clicking an entry copies its time to the clipboard.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using evdaro.Logging;

namespace evdaro.Application.Docking
{
    /// <summary>
    /// Interaktionslogik für LoggingView.xaml
    /// </summary>
    public partial class LoggingView : UserControl, IDockingView
    {
        public string Title
        {
            get { return Competition.Properties.Resources.Log; }
        }

        public LoggingView()
        {
            InitializeComponent();
        }

        public LoggingView(Logging.Logging log)
            : this()
        {
            this.log = log;
        }

        private Logging.Logging log;

        private ObservableCollection<LogEventArgs> logEvents;
        public ObservableCollection<LogEventArgs> LogEvents
        {
            get { return logEvents; }
            set { logEvents = value; }
        }

        public void OnOpened()
        {
            // The parameterless constructor, used when the panel creates the view by type, leaves
            // log null, so the default log is used.
            if (log == null)
                log = Logging.Logging.DefaultLogging;

            if (log == null)
                return;

            

            // A new collection on each opening means entries from an earlier opening are not
            // shown.
            this.LogEvents = new ObservableCollection<LogEventArgs>();
            CollectionView = CollectionViewSource.GetDefaultView(this.LogEvents);
            this.LogListBox.ItemsSource = this.LogEvents;
            // The handler inserts into LogEvents, so the collection is created before subscribing.
            log.LogOccured += log_LogOccured;
        }

        public void OnClosed()
        {
            if (log != null)
            {
                log.LogOccured -= log_LogOccured;
            }
        }

        void log_LogOccured(object sender, LogEventArgs e)
        {
            // Inserting at index 0 keeps the newest entry at the top of the list.
            LogEvents.Insert(0, e);
        }

        private void LogList_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var logEventArgs = LogListBox.SelectedItem as LogEventArgs;
            if (logEventArgs == null)
                return;

            // An entry with no time in its text copies nothing.
            Competition.Time time = logEventArgs.TimeWithinText;
            if(time == null)
                return;

            System.Windows.Clipboard.SetText(time.ToString());
        }

        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            LogEvents?.Clear();
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Reads all three boxes on every change, so one handler serves each checkbox; an unset
            // or missing box counts as unchecked.
            IsInformation = InformationCheckBox?.IsChecked??false;
            IsWarning = WarningsCheckBox?.IsChecked??false;
            IsError = ErrorsCheckBox?.IsChecked??false;
            FilterLog();
        }

        private void FilterLog()
        {
            // Assigning Filter makes the view re-evaluate every entry against the current flags;
            // before OnOpened there is no view and nothing happens.
            if (CollectionView != null)
                CollectionView.Filter = Filter;
        }

        private bool Filter(object item)
        {
            LogEventArgs logEventArgs = item as LogEventArgs;

            // Information and Success share one flag and Error and Exception another; any other
            // type throws.
            switch (logEventArgs.Type)
            {
                case LogTypes.Information:
                case LogTypes.Success:
                    return IsInformation;
                case LogTypes.Warning:
                    return IsWarning;
                case LogTypes.Error:
                case LogTypes.Exception:
                    return IsError;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private bool IsInformation;
        private bool IsWarning;
        private bool IsError;

        private System.ComponentModel.ICollectionView collectionView;
        private System.ComponentModel.ICollectionView CollectionView
        {
            get { return collectionView; }

            set { collectionView = value; }
        }


        
    }
}
