/*
 * Gathers exceptions nothing caught: Attach hooks the app domain, unobserved task and WPF
 * dispatcher events, and each hands its exception to ShowException, which writes it to the log
 * file and shows it in a message box.
 */
using System;
using System.Threading.Tasks;
using evdaro.Assorted;

namespace evdaro.ExceptionHandling
{
    /// <summary>
    /// Catches exceptions nothing else handled, logs them and shows them to the user.
    /// </summary>
    public static class ExceptionHandler
    {
        private static bool attached;

        public static void Attach()
        {
            // Later calls stop here, so no handler is subscribed twice and no error is shown
            // twice.
            if (attached)
                return;
            attached = true;

            AppDomain.CurrentDomain.UnhandledException += (sender, e) => ShowException(e.ExceptionObject as Exception);
            TaskScheduler.UnobservedTaskException += (sender, e) =>
            {
                ShowException(e.Exception);
                e.SetObserved();
            };
            if (System.Windows.Application.Current != null)
            {
                System.Windows.Application.Current.DispatcherUnhandledException += (sender, e) =>
                {
                    ShowException(e.Exception);
                    // Marked handled, the dispatcher keeps running instead of ending the program.
                    e.Handled = true;
                };
            }
        }

        public static void ShowException(Exception exception)
        {
            if (exception == null)
                return;
            Logging.Logging.DefaultLogging?.Log(exception.Message, exception, null, true);
            System.Windows.MessageBox.Show(exception.ToCombinedString(), "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
        }
    }
}
