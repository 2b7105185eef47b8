/*
 * Runs an update check for the application in a window that moves from a spinner to one of three
 * result views: update available, no newer version, or error. Window_Loaded starts CheckForUpdates
 * on a background thread, and every UI change that thread makes goes through Dispatcher.Invoke.
 * When a newer version is found, the window grows and loads the changelog asynchronously, showing
 * it in the first viewer that succeeds: rendered document, plain text, embedded browser or a
 * no-history note. Each download link opens a save dialog and then hands off to a modal
 * DownloadOnlyDialog after this window closes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using SoftwareUpdate.Localization;
using Microsoft.Win32;

namespace SoftwareUpdate.UserInterface
{
    public partial class EmbeddedUpdateDialog : Window
    {
        /// <summary>
        /// Supplies the installed version, the online version data, settings and the download or
        /// install actions used by every view.
        /// </summary>
        private SoftwareUpdateService service;
        /// <summary>
        /// Written on the background thread by CheckForUpdates and read afterwards on the UI thread
        /// by ShowUpdateAvailable and DownloadOnlyButton_Click, so those handlers rely on the check
        /// having finished.
        /// </summary>
        private OnlineVersion onlineVersion;
        /// <summary>
        /// Passed on to every DownloadOnlyDialog; when false, the constructor also swaps in a
        /// packaged window icon.
        /// </summary>
        private bool _isDaldemexVersion;
        /// <summary>
        /// Set only when LoadHistory parses an absolute changelog URL; it stays null otherwise,
        /// which makes the open-in-browser click do nothing.
        /// </summary>
        private Uri _changelogUri;

        public EmbeddedUpdateDialog(SoftwareUpdateService service, bool isDaldemexVersion)
        {
            // Runs before InitializeComponent, so the owner is assigned before any XAML content
            // exists.
            UiHelper.SetOwner(this);

            InitializeComponent();
            _isDaldemexVersion = isDaldemexVersion;

            if (!isDaldemexVersion)
                Icon = new BitmapImage(new Uri("pack://application:,,,/SoftwareUpdate;component/evdaro_executables.ico"));

            this.service = service;

            // The theme is applied before the icon font is queried; with no icon font, the
            // headline icon loses its background tile and is drawn at 56 instead.
            DialogTheme.Apply(this);
            if (DialogTheme.GetIconFont(this) == null)
            {
                HeadlineIconBorder.Background = Brushes.Transparent;
                HeadlineIcon.Size = 56;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Starts in the checking state with every result panel collapsed; CheckForUpdates
            // later reveals exactly one result panel, or the error panel.
            CheckingForUpdatesPanel.Visibility = Visibility.Visible;
            NoNewUpdateAvailablePanel.Visibility = Visibility.Collapsed;
            UpdateAvailablePanel.Visibility = Visibility.Collapsed;
            ErrorPanel.Visibility = Visibility.Collapsed;

            Title = Strings.SoftwareUpdate;
            BetaVersionTextBlock.Text = Strings.BetaVersionWarning;
            NoHistoryAvailableTextBlock.Text = Strings.NoHistory;
            DownloadAndUpdateTextBlock.Text = Strings.DownloadAndUpdate;
            NoNewVersionTextBlock.Text = Strings.NoNewVersion;
            CheckingForUpdatesTextBlock.Text = Strings.Checking;
            CloseButton.Content = Strings.Close;
            CloseButton2.Content = Strings.Close;
            CloseButton3.Content = Strings.Close;
            DownloadOnlyButton.Content = Strings.DownloadOnly;
            NewVersionCaptionTextBlock.Text = Strings.NewVersionAvailable;
            WhatsNewTextBlock.Text = Strings.WhatsNew;
            OpenHistoryInBrowserTextBlock.Text = Strings.OpenInBrowser;
            HistoryLoadingTextBlock.Text = Strings.LoadingHistory;
            OlderVersionsTextBlock.Text = Strings.OlderVersions;
            DownloadCurrentVersionAgainTextBlock.Text = Strings.DownloadCurrentVersionAgain;
            // Both version labels are filled from service.CurrentVersion before the online check
            // runs, so they appear immediately.
            InstalledVersionTextBlock.Text = SoftwareUpdateService.Format(Strings.InstalledVersion, service.CurrentVersion);
            NoNewVersionCurrentVersionTextBlock.Text = SoftwareUpdateService.Format(Strings.CurrentVersion, service.CurrentVersion);

            // Spins the indicator once every 1.2 seconds with no end; CheckForUpdates stops it by
            // passing a null animation.
            SpinRotation.BeginAnimation(RotateTransform.AngleProperty, new DoubleAnimation(0, 360, TimeSpan.FromSeconds(1.2)) { RepeatBehavior = RepeatBehavior.Forever });

            // As a background thread it does not keep the process alive if the application exits
            // while the network request is still pending.
            new Thread(() => CheckForUpdates()) { IsBackground = true }.Start();
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                Close();
        }

        private void UpdateButton_Click(object sender, RoutedEventArgs e)
        {
            // Forces the install of the found update; setting DialogResult reports success to
            // whoever opened this window with ShowDialog.
            service.DownloadAndInstallUpdates(forceUpdate: true, updateWhenAvailable: false);
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Runs on the worker thread. The service calls may block on the network, and each known
        /// failure type maps to its own localized message.
        /// </summary>
        private void CheckForUpdates()
        {
            try
            {
                service.RefreshOnlineVersions();
                onlineVersion = service.GetNextOnlineVersion();

                // The result is shown on the UI thread. A null onlineVersion, or one that is not
                // newer, leads to the no-update view.
                Dispatcher.Invoke(() =>
                {
                    if (onlineVersion != null && onlineVersion.IsNewerThan(service.CurrentVersion))
                    {
                        ShowUpdateAvailable();
                    }
                    else
                    {
                        // The older-versions list is shown only when the current online entry
                        // carries a non-empty list; a null entry or list hides it.
                        OlderVersionsPanel.Visibility = service.CurrentOnlineVersion?.OlderVersions is List<OlderVersion> olderVersions && olderVersions.Any() ? Visibility.Visible : Visibility.Collapsed;
                        OlderVersionsItemsControl.ItemsSource = service.CurrentOnlineVersion?.OlderVersions;
                        // The link to download the installed version again is shown only when the
                        // service can resolve that version online, which
                        // TextBlock_MouseLeftButtonDown relies on.
                        DownloadCurrentVersionAgainTextBlock.Visibility = service.GetCurrentVersion() != null ? Visibility.Visible : Visibility.Collapsed;

                        NoNewUpdateAvailablePanel.Visibility = Visibility.Visible;
                        FitHeightToContent();
                    }
                });
            }
            catch (ProductsXmlDownloadException ex)
            {
                // When the download exception carries no inner exception, a dash stands in for the
                // message.
                ShowError(SoftwareUpdateService.Format(Strings.ProductsXmlDownloadException, ex.ex?.Message ?? "-"));
            }
            catch (ProductStorageUrlInvalidException)
            {
                ShowError(Strings.InvalidStorageUrl);
            }
            catch (InvalidProductsXmlException)
            {
                ShowError(Strings.CorruptXml);
            }
            catch (ProductIdWasNotFoundException)
            {
                // Quotes the configured product id so the message shows which id was looked up.
                ShowError(SoftwareUpdateService.Format(Strings.NoProductIdFound, service.Settings.ProductId));
            }
            catch (Exception ex)
            {
                ShowError(SoftwareUpdateService.Format(Strings.Error, ex.Message));
            }

            // Runs after success and after any caught error alike, so the spinner always stops and
            // the checking panel always collapses.
            Dispatcher.Invoke(() =>
            {
                SpinRotation.BeginAnimation(RotateTransform.AngleProperty, null);
                CheckingForUpdatesPanel.Visibility = Visibility.Collapsed;
            });
        }

        /// <summary>
        /// Can be called from the worker thread because it marshals to the dispatcher itself.
        /// </summary>
        private void ShowError(string message)
        {
            Dispatcher.Invoke(() =>
            {
                ErrorTextBlock.Text = message;
                ErrorPanel.Visibility = Visibility.Visible;
                FitHeightToContent();
            });
        }

        private void ShowUpdateAvailable()
        {
            // Called inside the dispatcher callback, so it can update controls directly and start
            // LoadHistory on the UI thread.
            NewVersionTextBlock.Text = onlineVersion.VersionString;
            bool isBeta = onlineVersion.Type == SoftwareTypes.Beta;
            BetaVersionPanel.Visibility = isBeta ? Visibility.Visible : Visibility.Collapsed;
            BetaBadge.Visibility = isBeta ? Visibility.Visible : Visibility.Collapsed;

            // Give the dialog more room than the standard layout — the history area is
            // the point of this dialog — capped to the work area so that it stays fully on screen.
            Rect workArea = SystemParameters.WorkArea;
            // Example: on a 1366×728 work area the window becomes 860×720; on a 800×600 work area
            // it becomes 800×600.
            ResizeCentered(Math.Min(860, workArea.Width), Math.Min(720, workArea.Height));

            UpdateAvailablePanel.Visibility = Visibility.Visible;

            LoadHistory(onlineVersion.ChangelogUrl);
        }

        /// <summary>
        /// Keeps the window centred while it resizes. Example: going from 500×400 to 860×720 gives
        /// dx=360 and dy=320, so Left moves back 180 and Top moves back 160.
        /// </summary>
        private void ResizeCentered(double width, double height)
        {
            // ActualWidth and ActualHeight are read before Width and Height change, so the
            // differences use the old rendered size.
            double dx = width - ActualWidth;
            double dy = height - ActualHeight;
            Width = width;
            Height = height;
            Left -= dx / 2;
            Top -= dy / 2;

            KeepInWorkArea(width, height);
        }

        // Switches the window to content-based height. Used when the extra height is
        // small or unknown anyway, such as in the error or no-update view.
        private void FitHeightToContent()
        {
            // Example: if the height grows from 300 to 420 after layout, Top moves up by 60, so
            // the growth splits evenly above and below.
            double oldHeight = ActualHeight;
            SizeToContent = SizeToContent.Height;
            // UpdateLayout forces a measure pass so ActualHeight already holds the new content
            // height when the offset is computed.
            UpdateLayout();
            Top -= (ActualHeight - oldHeight) / 2;

            KeepInWorkArea(ActualWidth, ActualHeight);
        }

        /// <summary>
        /// Bottom and right are clamped before top and left. If the window is larger than the work
        /// area, the top-left edge wins; for example, height 800 in a 0–700 area first gives Top
        /// -100, then 0.
        /// </summary>
        private void KeepInWorkArea(double width, double height)
        {
            Rect workArea = SystemParameters.WorkArea;
            if (Top + height > workArea.Bottom) Top = workArea.Bottom - height;
            if (Left + width > workArea.Right) Left = workArea.Right - width;
            if (Top < workArea.Top) Top = workArea.Top;
            if (Left < workArea.Left) Left = workArea.Left;
        }

        /// <summary>
        /// Runs on the UI thread. An empty or non-absolute URL shows the no-history note and never
        /// starts a download.
        /// </summary>
        private void LoadHistory(string url)
        {
            if (string.IsNullOrWhiteSpace(url) || !Uri.TryCreate(url, UriKind.Absolute, out var uri))
            {
                ShowHistoryElement(NoHistoryAvailableTextBlock);
                return;
            }

            // The browser link and its tooltip are set before the download starts, so the
            // changelog can be opened even while loading or after a failure.
            _changelogUri = uri;
            OpenHistoryInBrowserTextBlock.Visibility = Visibility.Visible;
            OpenHistoryInBrowserTextBlock.ToolTip = uri.AbsoluteUri;
            ShowHistoryElement(HistoryLoadingTextBlock);

            // Copied into a local on the UI thread, so the worker task receives a plain value.
            bool useHttps = service.useHttps;

            // The continuation is scheduled on the UI synchronization context captured here, which
            // lets it change controls directly.
            Task.Run(() => ChangelogDownloader.Download(url, useHttps))
                .ContinueWith(task =>
                {
                    if (task.IsFaulted)
                    {
                        var exception = task.Exception?.GetBaseException();
                        (App.Current as App)?.Log($"Downloading history from {url} failed: {exception?.Message}");

                        // Only a WebException with an HTTP response yields a status code; any
                        // other failure, such as a timeout or a non-web exception, leaves status
                        // null.
                        var status = (exception as System.Net.WebException)?.Response is System.Net.HttpWebResponse response ? response.StatusCode : (System.Net.HttpStatusCode?)null;
                        // A 404 or 410 means there is no changelog at that URL, so no note is
                        // shown; any other failure falls back to loading the page in the embedded
                        // browser.
                        if (status == System.Net.HttpStatusCode.NotFound || status == System.Net.HttpStatusCode.Gone)
                            ShowHistoryElement(NoHistoryAvailableTextBlock);
                        else
                            ShowHistoryInBrowser(uri);
                    }
                    else
                        ShowHistory(task.Result);
                }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Tries a formatted view first and falls through to the plain TextViewer whenever
        /// rendering throws or produces nothing usable.
        /// </summary>
        private void ShowHistory(Changelog changelog)
        {
            // Blank or whitespace-only text counts as no history.
            if (string.IsNullOrWhiteSpace(changelog.Text))
            {
                ShowHistoryElement(NoHistoryAvailableTextBlock);
                return;
            }

            // Markdown goes to MarkdownRenderer with BaseUri set to the changelog's URI; every
            // other format goes to ChangelogTextRenderer.
            if (changelog.Format == ChangelogFormat.Markdown)
            {
                try
                {
                    var renderer = new MarkdownRenderer
                    {
                        Foreground = (Brush)FindResource("SoftwareUpdate.ForegroundBrush"),
                        SecondaryForeground = (Brush)FindResource("SoftwareUpdate.AltForegroundBrush"),
                        LinkForeground = (Brush)FindResource("SoftwareUpdate.AccentTextBrush"),
                        CodeBackground = (Brush)FindResource("SoftwareUpdate.AltBackgroundBrush"),
                        BorderBrush = (Brush)FindResource("SoftwareUpdate.BorderBrush"),
                        FontFamily = FontFamily,
                        FontSize = 13,
                        BaseUri = changelog.Uri,
                    };
                    // If the theme brushes are missing, FindResource throws; the exception is
                    // logged and the code falls through to plain text.
                    MarkdownViewer.Document = renderer.Render(changelog.Text);
                    ShowHistoryElement(MarkdownViewer);
                    return;
                }
                catch (Exception ex)
                {
                    (App.Current as App)?.Log($"Rendering history failed: {ex.Message}");
                }
            }
            else
            {
                try
                {
                    var renderer = new ChangelogTextRenderer
                    {
                        Foreground = (Brush)FindResource("SoftwareUpdate.ForegroundBrush"),
                        SecondaryForeground = (Brush)FindResource("SoftwareUpdate.AltForegroundBrush"),
                        BorderBrush = (Brush)FindResource("SoftwareUpdate.BorderBrush"),
                        AddedForeground = (Brush)FindResource("SoftwareUpdate.SuccessBrush"),
                        ChangedForeground = (Brush)FindResource("SoftwareUpdate.WarningBrush"),
                        FixedForeground = (Brush)FindResource("SoftwareUpdate.ErrorBrush"),
                        OtherForeground = (Brush)FindResource("SoftwareUpdate.AccentTextBrush"),
                        FontFamily = FontFamily,
                        FontSize = 13,
                    };
                    var document = renderer.Render(changelog.Text);
                    // A document is used only if the renderer recognised at least one version
                    // section; otherwise the raw text is shown instead.
                    if (renderer.VersionCount > 0)
                    {
                        MarkdownViewer.Document = document;
                        ShowHistoryElement(MarkdownViewer);
                        return;
                    }
                }
                catch (Exception ex)
                {
                    (App.Current as App)?.Log($"Rendering history failed: {ex.Message}");
                }
            }

            // Reached after a caught rendering error or a zero version count; trailing whitespace
            // is trimmed so the viewer ends on the last line.
            TextViewer.Text = changelog.Text.TrimEnd();
            ShowHistoryElement(TextViewer);
        }

        // Shows the URL in a browser control as fallback.
        private void ShowHistoryInBrowser(Uri uri)
        {
            try
            {
                // The browser control is created only when this fallback is needed and is placed
                // in the host before navigation starts.
                var browser = new System.Windows.Controls.WebBrowser();
                BrowserHost.Content = browser;
                ShowHistoryElement(BrowserHost);
                browser.Navigate(uri);
            }
            catch (Exception ex)
            {
                (App.Current as App)?.Log($"Showing history in browser control failed: " + ex.Message);
                // If creating the control or navigating fails, the host is emptied and the
                // no-history note is shown instead.
                BrowserHost.Content = null;
                ShowHistoryElement(NoHistoryAvailableTextBlock);
            }
        }

        /// <summary>
        /// Makes the given element the only visible child of HistoryPanel; an element that is not a
        /// child leaves every child collapsed.
        /// </summary>
        private void ShowHistoryElement(UIElement element)
        {
            foreach (UIElement child in HistoryPanel.Children)
                child.Visibility = ReferenceEquals(child, element) ? Visibility.Visible : Visibility.Collapsed;
        }

        private void OpenHistoryInBrowser_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_changelogUri != null)
                MarkdownRenderer.OpenInBrowser(_changelogUri);
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void DownloadOnlyButton_Click(object sender, RoutedEventArgs e)
        {
            var sfd = new SaveFileDialog();
            try
            {
                // When the registry key is missing, GetValue returns null and ToString throws; the
                // empty catch then leaves the save dialog's default folder in place.
                sfd.InitialDirectory = Registry.GetValue("HKEY_CURRENT_USER\\Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Shell Folders", "{374DE290-123F-4565-9164-39C4925E467B}", string.Empty).ToString();
            }
            catch (Exception) { }

            // Uses the file name from the new version's URL as the default save name; the field
            // was set by CheckForUpdates.
            string fileName = Path.GetFileName(onlineVersion.Url);
            sfd.FileName = fileName;
            if (sfd.ShowDialog() == true)
            {
                // The download dialog is created before this window closes and is shown modally
                // afterwards, so the update dialog is gone while the download runs.
                var downloadOnly = new DownloadOnlyDialog(onlineVersion, sfd.FileName, service._windowAction, _isDaldemexVersion);
                Close();
                downloadOnly.ShowDialog();
            }
        }

        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Shadows the field, so the download targets the installed version, not the newer one;
            // this link is shown only when this call returned non-null during the check.
            var onlineVersion = service.GetCurrentVersion();

            var sfd = new SaveFileDialog();
            try
            {
                sfd.InitialDirectory = Registry.GetValue("HKEY_CURRENT_USER\\Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Shell Folders", "{374DE290-123F-4565-9164-39C4925E467B}", string.Empty).ToString();
            }
            catch (Exception) { }

            string fileName = Path.GetFileName(onlineVersion.Url);
            sfd.FileName = fileName;
            if (sfd.ShowDialog() == true)
            {
                var downloadOnly = new DownloadOnlyDialog(onlineVersion, sfd.FileName, service._windowAction, _isDaldemexVersion);
                Close();
                downloadOnly.ShowDialog();
            }
        }

        private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The clicked element's DataContext is an entry from OlderVersionsItemsControl, whose
            // ItemsSource is the OlderVersions list.
            var olderVersion = (sender as FrameworkElement).DataContext as OlderVersion;
            var sfd = new SaveFileDialog();
            try
            {
                sfd.InitialDirectory = Registry.GetValue("HKEY_CURRENT_USER\\Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Shell Folders", "{374DE290-123F-4565-9164-39C4925E467B}", string.Empty).ToString();
            }
            catch (Exception) { }

            string fileName = Path.GetFileName(olderVersion.Url);
            sfd.FileName = fileName;
            if (sfd.ShowDialog() == true)
            {
                // The download dialog receives an OnlineVersion that carries only the older
                // entry's Url and VersionString.
                var downloadOnly = new DownloadOnlyDialog(new OnlineVersion()
                {
                    Url = olderVersion.Url,
                    VersionString = olderVersion.VersionString,
                }, sfd.FileName, service._windowAction, _isDaldemexVersion);
                Close();
                downloadOnly.ShowDialog();
            }
        }
    }
}
