/*
 * Lists application log events in a list box, inserting each new event at the top. Loaded
 * subscribes to the application log and replays events kept in a static list, so entries survive
 * closing and reopening the window; Closing unsubscribes. Double-clicking an entry that carries a
 * timestamp copies the timestamp's time to the clipboard. On a left click it also forwards the
 * timestamp to the open timing window. Clear empties both the screen list and the static list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ShowJumping.Timing.Competition;
using evdaro.Logging;
using evdaro.Wpf;
using ShowJumping.Timing.Views;

namespace ShowJumping.Timing.Views
{
    public partial class LogWindow : WindowBase
    {

        #region Fields

        /// <summary>
        /// Static, so it outlives any single window instance and is shared by all of them. Clear on
        /// any window empties it.
        /// </summary>
        static List<LogEventArgs> events = new List<LogEventArgs>();

        /// <summary>
        /// Assigned only in the Loaded handler, so Closing and the double-click handler depend on
        /// Loaded having run first.
        /// </summary>
        App application;

        #endregion

        #region Constructors

        public LogWindow() : base()
        {

            // Laden
            this.InitializeComponent();

        }

        #endregion

        #region LogWindow

        void LogWindow_Loaded(object sender, RoutedEventArgs e)
        {

            // Anwendung ermitteln
            application = Application.Current as App;

            // Ereignis für protokollierte Ereignisse hinzufügen
            application.Log.LogOccured += new EventHandler<LogEventArgs>(this.OnLogOccured);

            // Vormerkung für protokollierte Ereignisse anzeigen
            events.ForEach(x => this.LogListBox.Items.Insert(0, x));

        }

        /// <summary>
        /// Removing a new delegate works because delegates for the same method on the same instance
        /// compare equal. Without this, the log would keep the closed window alive and keep
        /// inserting into it.
        /// </summary>
        void LogWindow_Closing(object sender, CancelEventArgs e)
        {

            // Ereignis für protokollierte Ereignisse entfernen
            application.Log.LogOccured -= new EventHandler<LogEventArgs>(this.OnLogOccured);

        }

        void OnLogOccured(object sender, LogEventArgs e)
        {

            // Vormerkung für protokollierte Ereignisse hinzufügen
            events.Insert(0, e);

            // Protokollierte Ereignisse anzeigen
            this.LogListBox.Items.Insert(0, e);

        }

        /// <summary>
        /// Only entries whose Tag is a Timestamp react. A left click replays the timestamp into the
        /// timing window when the current layout has one. The clipboard copy happens for any mouse
        /// button, with or without a timing window, using p1_10 precision and trim rounding.
        /// </summary>
        void LogListViewItem_DoubleClick(object sender, MouseButtonEventArgs e)
        {

            // Ereignis ermitteln
            LogEventArgs logEvent = (sender as FrameworkElement).DataContext as LogEventArgs;
            if (logEvent != null)
            {

                // Zeitsignal ermitteln
                Timestamp timestamp = logEvent.Tag as Timestamp;
                if (timestamp != null)
                {

                    // Anwendung ermitteln
                    if (this.application.DockingManager.TimingWindow != null)
                    {

                        // Ereignis weiterleiten
                        if (e.ChangedButton == MouseButton.Left)
                        {
                            this.application.DockingManager.TimingWindow.OnTimestampReceived(timestamp, false, true);
                        }

                    }

                    // Zeitsignal in die Zwischenablage kopieren
                    Clipboard.SetText(timestamp.Time.ToString(evdaro.Competition.Precision.p1_10, true, evdaro.Competition.RoundingMode.Trim));

                }

            }

        }

        /// <summary>
        /// Also clears the static list, so a window opened later starts empty too.
        /// </summary>
        void ClearButton_Click(object sender, RoutedEventArgs e)
        {

            // Liste löschen
            this.LogListBox.Items.Clear();

            // Vormerkung löschen
            events.Clear();

        }

        #endregion

    }
}
