/*
 * Downloads a given online version to a path chosen by the caller, on a worker thread. When it
 * finishes, it opens Explorer with the file selected and closes the window. The completion handler
 * stores any failure in `downloadError` and then signals `downloadDone`. `DownloadFile` waits on
 * that signal and rethrows the stored error on the worker, where `Window_Loaded` shows it in a
 * message box.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Media.Imaging;

namespace SoftwareUpdate.UserInterface {
    public partial class DownloadOnlyDialog {
        private readonly OnlineVersion onlineVersion;
        private readonly string downloadFilename;
        /// <summary>
        /// Signalled once, in the completion handler's `finally`, and never reset, so each dialog
        /// instance handles a single download.
        /// </summary>
        private readonly ManualResetEvent downloadDone = new ManualResetEvent(false);
        /// <summary>
        /// Written by the completion handler before it signals `downloadDone`, and read only after
        /// `WaitOne` returns.
        /// </summary>
        private Exception downloadError;

        public DownloadOnlyDialog(OnlineVersion onlineVersion, string downloadFilename, Action<System.Windows.Window> _windowAction, bool isDaldemexVersion) {
            UiHelper.SetOwner(this);
            // Lets the caller adjust the window before `InitializeComponent`. Passing null skips
            // this step.
            if(_windowAction!=null)
                _windowAction(this);
            InitializeComponent();

            // Icon is set after InitializeComponent to ensure the correct icon is set.
            if (!isDaldemexVersion) {
                Icon = new BitmapImage(new Uri("pack://application:,,,/SoftwareUpdate;component/evdaro_executables.ico"));
            }
            Title = Localization.Strings.SoftwareUpdate;

            this.onlineVersion = onlineVersion;
            this.downloadFilename = downloadFilename;
        }

        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e) {
            new Thread(() => {
                try {
                    DownloadOnly();
                } catch (Exception ex) {
                    Dispatcher.Invoke(() => {
                        System.Windows.MessageBox.Show(SoftwareUpdateService.Format(Localization.Strings.ErrorUpdatingDialog, ex.Message), Localization.Strings.ErrorUpdatingDialog, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    });
                }
            }).Start();
        }

        private void DownloadOnly() {
            // Step 1: Check for updates
            ShowLog(Localization.Strings.Checking);

            // Step 2: Download installation file 
            DownloadFile(onlineVersion);

            // A failure to start Explorer is ignored so that the dialog still closes.
            try {
                // Let explorer select the file in its folder
                Process.Start("explorer.exe", "/select,\"" + downloadFilename + "\"");
            } catch(Exception) {
            }

            Dispatcher.Invoke(Close);
        }

        private void DownloadFile(OnlineVersion onlineVersion) {
            using (var client = new WebClient()) {
                ShowLog(SoftwareUpdateService.Format(Localization.Strings.Downloading, onlineVersion.Url));
                client.DownloadProgressChanged += Client_DownloadProgressChanged;
                client.DownloadDataCompleted += Client_DownloadDataCompleted;

                client.DownloadDataAsync(new Uri(onlineVersion.Url + string.Format("?{0}", System.DateTime.Now.Ticks)));
                // The `IsBusy` loop is followed by `WaitOne`, which guarantees the completion
                // handler has finished and `downloadError` is final before it is read.
                while (client.IsBusy) {
                    Thread.Sleep(100);
                }
                downloadDone.WaitOne();
            }
            if (downloadError != null) {
                // Rethrowing skips `Close` in `DownloadOnly`, so after a failed download the error
                // box appears and the window stays open.
                throw downloadError;
            }
            ShowLog(Localization.Strings.DownloadCompleted);
        }

        private void Client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e) {
            Dispatcher.Invoke(() => {
                if (e.TotalBytesToReceive > 10000000) {
                    // More than 10 MB, display in MB
                    DownloadTextBlock.Text = string.Format("{0} MB / {1} MB", e.BytesReceived / 1000 / 1000, e.TotalBytesToReceive / 1000 / 1000);
                } else {
                    // Uses the same rule as the update dialog: totals above 10,000,000 bytes are
                    // shown in MB, smaller ones in kb, truncated by integer division.
                    DownloadTextBlock.Text = string.Format("{0} kb / {1} kb", e.BytesReceived / 1000, e.TotalBytesToReceive / 1000);
                }
                DownloadProgressBar.Value = e.ProgressPercentage;
            });
        }

        private void Client_DownloadDataCompleted(object sender, DownloadDataCompletedEventArgs e) {
            try {
                // Checking `e.Error` first avoids reading `e.Result`, which throws when the
                // download failed.
                if (e.Error != null) {
                    downloadError = e.Error;
                } else {
                    File.WriteAllBytes(downloadFilename, e.Result);
                }
            } catch (Exception ex) {
                downloadError = ex;
            } finally {
                // Signalling in `finally` ensures `DownloadFile` is released even when writing the
                // file throws.
                downloadDone.Set();
            }
        }

        /// <summary>
        /// Unlike the update dialog, this only updates the on-screen text and writes nothing to a
        /// log.
        /// </summary>
        private void ShowLog(string log) {
            Dispatcher.Invoke(() => {
                InfoTextBlock.Text = log;
            });
        }
    }
}
