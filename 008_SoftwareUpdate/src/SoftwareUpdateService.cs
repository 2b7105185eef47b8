using SoftwareUpdate.UserInterface;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using System.Xml.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;

namespace SoftwareUpdate
{
    public class SoftwareUpdateService
    {
        private Assembly assembly;
        private CurrentVersion currentVersion;
        internal Process parentProcess;
        // Stored as Delegate: a field typed with a WPF type stops the class from loading where WPF is absent (tests under Mono).
        private Delegate _windowActionDelegate;
        internal Action<Window> _windowAction { get => (Action<Window>)_windowActionDelegate; set => _windowActionDelegate = value; }

        public SoftwareUpdateServiceSettings Settings { get; set; }

        public Version CurrentVersion
        {
            get
            {
                return currentVersion.Version;
            }
            set
            {
                currentVersion.Version = value;
            }
        }


        /// used to remember if http or https was needed to download the xml or the products - can only be http and https
        internal bool useHttps = true;

        public SoftwareUpdateService(CurrentVersion currentVersion, SoftwareUpdateServiceSettings settings)
        {
            this.currentVersion = currentVersion;
            Settings = settings;
        }

        public SoftwareUpdateService(SoftwareUpdateServiceSettings settings)
        {
            assembly = Assembly.GetCallingAssembly();
            currentVersion = new CurrentVersion() { Version = assembly.GetName().Version };
            Settings = settings;
        }

        public SoftwareUpdateService(System.Reflection.Assembly assembly, SoftwareUpdateServiceSettings settings)
        {
            this.assembly = assembly;
            currentVersion = new CurrentVersion() { Version = assembly.GetName().Version };
            Settings = settings;
        }


        List<OnlineVersion> _onlineVersions;

        /// <summary>
        /// Refreshes the list of online versions that might have changed
        /// </summary>
        internal void RefreshOnlineVersions()
        {
            _onlineVersions = GetOnlineVersions();
        }


        internal OnlineVersion GetCurrentVersion()
        {
            _onlineVersions = _onlineVersions ?? GetOnlineVersions();

            return _onlineVersions.LastOrDefault(o => o.Version <= CurrentVersion);
        }

        public OnlineVersion GetNextOnlineVersion()
        {
            _onlineVersions = _onlineVersions ?? GetOnlineVersions();

            return _onlineVersions.FirstOrDefault(o => o.Version > CurrentVersion);
        }

        /// <summary>
        /// Recommanded version of CurrentOnlineVersion
        /// </summary>
        public OnlineVersion CurrentOnlineVersion
        {
            get
            {
                return GetCurrentOnlineVersion();
            }
        }

        public OnlineVersion GetCurrentOnlineVersion()
        {
            _onlineVersions = _onlineVersions ?? GetOnlineVersions();

            return _onlineVersions.LastOrDefault();
        }

        public List<OnlineVersion> GetOnlineVersions()
        {
            string result = null;
            List<OnlineVersion> products = null;

            // try downloading the xml
            try
            {
                using (var webClient = new WebClient())
                {
                    // first try the given url
                    try
                    {
                        result = webClient.DownloadString(new Uri(Settings.ProductStorageUrl));
                    }
                    // the server speaks https but its certificate is not trusted: no retry over http
                    catch (WebException e) when (e.Status == WebExceptionStatus.TrustFailure)
                    {
                        throw new ProductsXmlDownloadException(e);
                    }
                    // it failed
                    catch (Exception)
                    {
                        // maybe there is no https...try http
                        try
                        {
                            result = webClient.DownloadString(new Uri(Settings.ProductStorageUrl.Replace("https://", "http://")));
                            useHttps = false;
                        }
                        // it failed too ==> there is a problem with the server
                        catch (Exception e2)
                        {
                            throw new ProductsXmlDownloadException(e2);
                        }
                    }
                }
            }
            // url is invalid
            catch (ArgumentException)
            {
                throw new ProductStorageUrlInvalidException();
            }

            // try parsing the xml
            try
            {
                // Deserialize product xml file.
                var deserializer = new XmlSerializer(typeof(List<OnlineVersion>), new XmlRootAttribute("Products"));
                var ns = new XmlSerializerNamespaces();
                ns.Add("", "");
                products = deserializer.Deserialize(new StringReader(result)) as List<OnlineVersion>;
            }
            catch (Exception)
            {
                throw new InvalidProductsXmlException();
            }
            
            // order older to newer
            var products2 = products
                .Where(p => p.ProductId.Equals((Settings.ProductId), StringComparison.InvariantCultureIgnoreCase))
                .OrderBy(o => o.Version).ToList();
            if (products2.Count == 0)
                throw new ProductIdWasNotFoundException();
            return products2;
        }

        public void DownloadAndInstallUpdates(bool forceUpdate = false, bool updateWhenAvailable = false)
        {
            var process = parentProcess ?? Process.GetCurrentProcess();

            var file = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "SoftwareUpdate.exe");
            var args = $"/ProductProcessId:{process.Id} /ProductId:\"{Settings.ProductId}\" /ProductsStorageUrl:\"{Settings.ProductStorageUrl}\" /Version:{currentVersion.Version}{(forceUpdate ? " /ForceUpdate" : "")}{(updateWhenAvailable ? " /UpdateWhenAvailable" : "")}";

            Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = true });
        }


        /// <summary>
        /// This functions shows a dialog that checks for updates.
        /// It looks for the most recent version that is applicable for the application
        /// </summary>
        /// <returns></returns>
        public bool? CheckForUpdatesAndShowDialog()
        {
            return CheckForUpdatesAndShowDialog(null);
        }

        /// <summary>
        /// This functions shows a dialog that checks for updates.
        /// It looks for the most recent version that is applicable for the application
        /// </summary>
        /// <returns></returns>
        public bool? CheckForUpdatesAndShowDialog(Action<Window> action)
        {
            return CheckForUpdatesAndShowDialog(action, true);
        }

        /// <summary>
        /// This functions shows a dialog that checks for updates.
        /// It looks for the most recent version that is applicable for the application
        /// </summary>
        /// <returns></returns>
        public bool? CheckForUpdatesAndShowDialog(Action<Window> action, bool isDaldemexVersion)
        {
            bool? ret;

            _windowAction = action;
            ret = null;
            if (Application.Current?.Dispatcher != null)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ret = ShowEmbeddedUpdateDialog(action, isDaldemexVersion);
                });
            }
            else
            {
                ret = ShowEmbeddedUpdateDialog(action, isDaldemexVersion);
            }

            return ret;
        }

        bool? ShowEmbeddedUpdateDialog(Action<Window> action, bool isDaldemexVersion)
        {
            var dialog = new EmbeddedUpdateDialog(this, isDaldemexVersion);
            if (action != null)
            {
                action(dialog);
            }
            return dialog.ShowDialog();
        }

        internal static string Format(string str, params object[] arr)
        {
            try
            {
                return String.Format(str, arr);
            }
            catch (Exception)
            {
                return str + " ERROR";
            }
        }

        /// <summary>
        /// Is proven by "Settings.AutomaticallyCheckForUpdates" how often the software should be checked for updates.
        /// Standard is every 7 days
        /// </summary>
        public OnlineVersion AutomaticallyCheckForUpdates()
        {
            string regPath = "HKEY_CURRENT_USER\\Software\\DALDEMEX-TIMING\\SoftwareUpdate";
            string regKey = "LastTimeCheckedForUpdates" + Settings.ProductId;
            var result = DateTime.MinValue;

            if (Registry.GetValue(regPath, regKey, null) is string regVal) // if regVal is valid string then TryParse
                if (!DateTime.TryParse(regVal, out result))
                    result = DateTime.MinValue; // if not valid set default and save

            if (DateTime.Now.Subtract(result) >= Settings.AutomaticallyCheckForUpdates)
            {
                // check if last registry datetime is older than the configured interval, if so then save DateTime.Now to registry and check for updates
                Registry.SetValue(regPath, regKey, DateTime.Now.ToShortDateString());
                return GetNextOnlineVersion();
            }
            return null;
        }

        public bool? AutomaticallyCheckForUpdatesAndShowDialog(Action<Window> action, bool isDaldemexVersion)
        {
            _windowAction = action;
            var nextOnlineVersion = AutomaticallyCheckForUpdates();
            if (nextOnlineVersion != null && nextOnlineVersion.IsNewerThan(CurrentVersion))
            {
                return CheckForUpdatesAndShowDialog(_windowAction, isDaldemexVersion);
            }

            return false;
        }


        public void CloseMainWindow()
        {
            Task.Run(() =>
            {
                Thread.Sleep(2000);

                Application.Current.Dispatcher.Invoke(() =>
                {                
                    var window = Application.Current.MainWindow;
                    window.Close();
                });
            });
        }
    }
}
