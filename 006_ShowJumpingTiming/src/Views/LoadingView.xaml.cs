/*
 * Opens or creates the competition database named by the static DatabaseFilename once the window
 * has loaded, then switches the docking layout to timing. Window_Loaded queues LoadFile back onto
 * the UI dispatcher from a background task after a short sleep, so the load starts only after the
 * Loaded handler has returned. A load failure is reported in a message box and the remembered last
 * competition is cleared. The timing layout is still shown in that case.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace ShowJumping.Timing.Views
{
    /// <summary>
    /// Interaktionslogik für LoadingView.xaml
    /// </summary>
    public partial class LoadingView : evdaro.Wpf.WindowBase
    {
        /// <summary>
        /// Read by LoadFile, so it must be set before the window is loaded; nothing here checks it.
        /// </summary>
        public static string DatabaseFilename { get; set; }
        private App ap;

        public LoadingView()
        {
            InitializeComponent();
        }

        private void ParentControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Cached for LoadFile, which uses Settings, DockingManager and Timing from it.
            ap = Application.Current as App;

            Task.Run(() =>
            {
                Thread.Sleep(20);
                // LoadFile touches the window cursor and the application's UI objects, so it is
                // marshalled onto the dispatcher thread rather than run inside the task.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    LoadFile();
                }));
            });
        }
        private void LoadFile()
        {
            // The wait cursor covers the blocking load; it is set back to Arrow at the end of this
            // method.
            Cursor = System.Windows.Input.Cursors.Wait;
            try
            {
                evdaro.Application.Entity.DatabaseContext
                    .LoadOrCreate<Competition.DatabaseContext>(
                        DatabaseFilename);
            }
            catch (Exception ex)
            {
                // The message names the file without its folder or extension, followed by the
                // exception text.
                System.Windows.MessageBox.Show(
                    global::ShowJumping.Exchange.Localization.Strings.InvalidFile + @" (" + System.IO.Path.GetFileNameWithoutExtension(DatabaseFilename) + @"): " + ex.Message,
                    global::ShowJumping.Exchange.Localization.Strings.Error,
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Hand);
                ap.Settings.LastLoadedCompetition = "";
            }
            // Reached after both success and failure, so the timing layout appears even when no
            // database could be loaded.
            ap.DockingManager.Show(DockingManager.Layouts.Timing);

            ap.Timing.ResetToIdle();

            Cursor = System.Windows.Input.Cursors.Arrow;
        }
    }
}
