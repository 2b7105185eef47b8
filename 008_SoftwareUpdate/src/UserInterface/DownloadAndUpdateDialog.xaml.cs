/*
 * Runs a software update on a worker thread once the window loads. It asks the service for the
 * next online version, downloads that file into the temp folder, waits for the parent process to
 * exit, launches the downloaded file and then closes the window. The download uses WebClient's
 * asynchronous events: the worker thread polls the nullable `_isDownloadSuccessful` flag until the
 * completion handler sets it, so that flag is the state the two threads share. All UI changes go
 * through `Dispatcher.Invoke` because the work runs off the UI thread, and any exception that
 * escapes the worker is logged and shown in a message box.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Media.Imaging;

namespace SoftwareUpdate.UserInterface {
    public partial class DownloadAndUpdateDialog {
        /// <summary>
        /// Taken from `Application.Current` with `as`, so it is null whenever the running
        /// application is not an `App`.
        /// </summary>
        private readonly App _app;
        private readonly SoftwareUpdateService service;
        /// <summary>
        /// Set in `DownloadAndUpdate` before `DownloadFile` runs, because the completion handler
        /// writes the downloaded bytes to this path.
        /// </summary>
        private string downloadFilename;
        /// <summary>
        /// Null while the download is pending, true after the bytes are written and false if
        /// reading or writing the result threw; `DownloadFile` loops until it has a value.
        /// </summary>
        private bool? _isDownloadSuccessful;

        public DownloadAndUpdateDialog(SoftwareUpdateService service) {
            UiHelper.SetOwner(this);
            _app = System.Windows.Application.Current as App;
            InitializeComponent();

            // Icon is set after InitializeComponent to ensure the correct icon is set.
            if (!(System.Windows.Application.Current as App).IsDaldemexVersion) {
                Icon = new BitmapImage(new Uri("pack://application:,,,/SoftwareUpdate;component/evdaro_executables.ico"));
            }
            Title = Localization.Strings.SoftwareUpdate;

            this.service = service;
        }

        /// <summary>
        /// The new thread is a foreground thread, so the process keeps running until the update
        /// sequence finishes even if the window is closed.
        /// </summary>
        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e) {
            _app.Log("Window_Loaded() in DownloadAndUpdateDialog");
            new Thread(() => {
                try {
                    DownloadAndUpdate();
                } catch (Exception ex) {
                    Dispatcher.Invoke(() => {
                        _app.Log("Exception Window_Loaded:DownloadAndUpdate: " + ex.Message, ex);
                        System.Windows.MessageBox.Show(SoftwareUpdateService.Format(Localization.Strings.ErrorUpdatingDialog, ex.Message), Localization.Strings.ErrorUpdatingDialog, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    });
                }
            }).Start();
        }

        private void DownloadAndUpdate() {
            // Step 1: Check for updates
            ShowLog(Localization.Strings.Checking);
            OnlineVersion onlineVersion = service.GetNextOnlineVersion();
            // For example, a URL ending in `/files/setup.exe` gives `setup.exe` inside the user's
            // temp folder, and any existing file there is overwritten later.
            downloadFilename = Path.Combine(Path.GetTempPath(), Path.GetFileName(onlineVersion.Url));

            // Step 2: Download installation file 
            DownloadFile(onlineVersion);
            // This explicitly compares against false. Once `DownloadFile` returns, the flag is
            // never null, so only a failed write closes the dialog early.
            if (_isDownloadSuccessful == false) {
                _app.Log("DownloadAndUpdate(): Download not marked successful");
                Dispatcher.Invoke(Close);
                return;
            }

            // Step 3: Close running process
            if (service.parentProcess != null) {
                // Blocks the worker until the parent program has exited, so the setup starts only
                // after that.
                WaitForProcessToExit();
            }

            // Step 4: Startup file
            Exception startupException = null;
            // Makes up to 5 attempts, one second apart. Clearing `startupException` on success is
            // what ends the loop, and after a fifth failure it still holds the last error.
            for (var i = 0; i < 5; i++) {
                // If anti-virus blocks this, we must retry
                try {
                    Process.Start(downloadFilename);
                    startupException = null;
                } catch (Exception ex) {
                    startupException = ex;
                }
                if (startupException == null)
                    break;
                Thread.Sleep(1000);
            }

            if (startupException != null) {
                System.Windows.MessageBox.Show("Unable to start the setup application, maybe an Anti-Virus product is preventing it from starting ("+startupException.Message+").\n\nPlease execute the setup manually.");
                // Point explorer to the folder
                Process.Start("explorer.exe", "/select,\"" + downloadFilename + "\"");
            }

            Dispatcher.Invoke(Close);
        }

        /// <summary>
        /// Returns at once if the process has already exited. Otherwise it starts the reminder
        /// chain and blocks on `WaitForExit`.
        /// </summary>
        void WaitForProcessToExit() {
            ShowLog(SoftwareUpdateService.Format(Localization.Strings.WaitingForProcessToExit, service.Settings.ProductId));

            if (!service.parentProcess.HasExited) {
                _app.Log("Waiting for parent process to exit...");
                StartReminderThread();
                service.parentProcess.WaitForExit();
            }
            ShowLog(Localization.Strings.ProcessExited);
        }

        /// <summary>
        /// Each reminder thread waits 10 seconds and then, if the process is still running, shows a
        /// blocking message box and starts the next reminder. Reminders therefore repeat about
        /// every 10 seconds plus the time each box stays open. They are background threads, so they
        /// never keep the process alive.
        /// </summary>
        void StartReminderThread() {
            new Thread(() => {
                Thread.Sleep(10 * 1000);
                if (!service.parentProcess.HasExited) {
                    System.Windows.MessageBox.Show(Localization.Strings.WaitingForProcessToExitReminder, Localization.Strings.Information, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                    StartReminderThread();
                }
            }) { IsBackground = true }.Start();
        }

        private void DownloadFile(OnlineVersion onlineVersion) {
            using (var client = new WebClient()) {
                if (!service.useHttps) {
                    // Change URL to HTTP so the server doesn't have
                    // to support HTTPS 
                    onlineVersion.Url = onlineVersion.Url.Replace("https://", "http://");
                }
                ShowLog(SoftwareUpdateService.Format(Localization.Strings.Downloading,onlineVersion.Url));
                _app.Log("Started downloading from " + onlineVersion.Url + "...");
                client.DownloadProgressChanged += Client_DownloadProgressChanged;
                client.DownloadDataCompleted += Client_DownloadDataCompleted;

                // Appending the current tick count as a query string gives every request a
                // distinct URL, for example `setup.exe?<ticks>`, so cached copies are not reused.
                client.DownloadDataAsync(new Uri(onlineVersion.Url + string.Format("?{0}", System.DateTime.Now.Ticks)));

                // Polls every 100 ms. The `using` block keeps the client alive until the
                // completion handler has set the flag.
                while (!_isDownloadSuccessful.HasValue) {
                    Thread.Sleep(100);
                }
                _app.Log("Client not busy anymore.");
            }
            ShowLog(Localization.Strings.DownloadCompleted);
        }

        private void Client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e) {
            Dispatcher.Invoke(() => {
                // The threshold is 10,000,000 bytes, and division is by 1000 with truncation. For
                // example, 25,300,000 of 52,000,000 bytes shows "25 MB / 52 MB", while an
                // 8,500,000-byte total shows "... kb / 8500 kb".
                if (e.TotalBytesToReceive > 10000000) {
                    // More than 10 MB, display in MB
                    DownloadTextBlock.Text = string.Format("{0} MB / {1} MB", e.BytesReceived / 1000 / 1000, e.TotalBytesToReceive / 1000 / 1000);
                } else {
                    DownloadTextBlock.Text = string.Format("{0} kb / {1} kb", e.BytesReceived / 1000, e.TotalBytesToReceive / 1000);
                }
                DownloadProgressBar.Value = e.ProgressPercentage;
            });
        }

        private void Client_DownloadDataCompleted(object sender, DownloadDataCompletedEventArgs e) {
            try {
                // `e.Result` throws when the download failed or was cancelled. In that case the
                // catch below sets the flag to false instead of true.
                File.WriteAllBytes(downloadFilename, e.Result);
                _isDownloadSuccessful = true;
                _app.Log($"Client_DownloadDataCompleted(): {e.Result.Length} bytes downloaded total");
            } catch(Exception ex) {
                _app.Log("Exception Client_DownloadDataCompleted(): "+ex.Message, ex);
                Dispatcher.Invoke(() => {
                    System.Windows.MessageBox.Show(SoftwareUpdateService.Format(Localization.Strings.ErrorWritingLocalFile, ex.Message), Localization.Strings.ErrorUpdatingDialog, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                });
                _isDownloadSuccessful = false;
            }
        }

        /// <summary>
        /// Every progress message is both logged and shown, and `Invoke` blocks the worker until
        /// the UI thread has applied the text.
        /// </summary>
        private void ShowLog(string log) {
            _app.Log("Progress: " + log);
            Dispatcher.Invoke(() => {
                InfoTextBlock.Text = log;
            });
        }
    }
}
