/*
 * Runs the updater in one of two modes chosen by the command line. Without /ProductProcessId it
 * enters check mode. In that mode it reads the online product list, sets the process exit code by
 * comparing it with /Version, may start a silent update or show the update dialog, and then ends
 * the process with Environment.Exit. With /ProductProcessId it enters update mode. It finds that
 * process, stores it on the service and shows the download dialog as the main window. Every step
 * is written to a log file in the user's documents folder, with one file per launch.
 */
using SoftwareUpdate.UserInterface;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;

namespace SoftwareUpdate
{
    public partial class App : Application
    {
        /// <summary>
        /// Opened in OnStartup with AutoFlush, so lines reach disk even when Environment.Exit ends
        /// the process; Log must not run before OnStartup has created it.
        /// </summary>
        private StreamWriter _logStream;

        /// <summary>
        /// Set once from the install directory in OnStartup and passed to the update dialog in
        /// check mode.
        /// </summary>
        public bool IsDaldemexVersion { get; private set; }

        [STAThread]
        protected override void OnStartup(StartupEventArgs e)
        {
            // Stays -99 unless a later step sets a code, so an exception before the version
            // comparison exits with -99.
            Environment.ExitCode = -99;

            var directory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "SoftwareUpdateService");
            Directory.CreateDirectory(directory);
            // The timestamp down to hundredths of a second gives each launch its own file.
            _logStream = new StreamWriter(Path.Combine(directory, string.Format("{0:yyyy-MM-dd HH-mm-ss-ff} SoftwareUpdateService.log", DateTime.Now))) { AutoFlush = true };

            // The test is case-insensitive via ToLower, and this first marker forces the flag off
            // even when the path also contains the marker checked below.
            if (AppDomain.CurrentDomain.BaseDirectory.ToLower().Contains("algemt1exchange"))
            {
                IsDaldemexVersion = false;
            }
            else
            {
                IsDaldemexVersion = AppDomain.CurrentDomain.BaseDirectory.ToLower().Contains("daldemex") || AppContext.BaseDirectory.ToLower().Contains("daldemex");
            }
            Log(string.Format("Started, IsDaldemexVersion={0}", IsDaldemexVersion));

            Version version = null;
            string name = null;
            string productStorageUrl = "http://localhost/SoftwareUpdateService.xml";
            int? productProcessId = null;
            var forceUpdate = false;
            var updateWhenAvailable = false;
            var silentCheckOnly = false;
            var automaticallyCheckOnly = false;

            // Options match by prefix and ignore case, so '/forceupdate' and '/ForceUpdateNow'
            // both set forceUpdate; unknown arguments are ignored, and a repeated option keeps its
            // last value.
            for (var i = 0; i < e.Args.Length; i++)
            {
                string arg = e.Args[i];
                if (arg.StartsWith("/ProductProcessId:", StringComparison.InvariantCultureIgnoreCase))
                {
                    // int.Parse here and new Version below run before the try block, so a
                    // malformed value throws out of OnStartup without reaching the handler at the
                    // end.
                    productProcessId = int.Parse(arg.Substring("/ProductProcessId:".Length));
                }
                else if (arg.StartsWith("/ProductId:", StringComparison.InvariantCultureIgnoreCase))
                {
                    name = arg.Substring("/ProductId:".Length);
                }
                else if (arg.StartsWith("/Version:", StringComparison.InvariantCultureIgnoreCase))
                {
                    version = new Version(arg.Substring("/Version:".Length));
                }
                else if (arg.StartsWith("/ProductsStorageUrl:", StringComparison.InvariantCultureIgnoreCase))
                {
                    productStorageUrl = arg.Substring("/ProductsStorageUrl:".Length);
                }
                else if (arg.StartsWith("/ForceUpdate", StringComparison.InvariantCultureIgnoreCase))
                {
                    forceUpdate = true;
                }
                else if (arg.StartsWith("/UpdateWhenAvailable", StringComparison.InvariantCultureIgnoreCase))
                {
                    updateWhenAvailable = true;
                }
                else if (arg.StartsWith("/silentCheckOnly", StringComparison.InvariantCultureIgnoreCase))
                {
                    silentCheckOnly = true;
                }
                else if (arg.StartsWith("/automaticallyCheckOnly", StringComparison.InvariantCultureIgnoreCase))
                {
                    automaticallyCheckOnly = true;
                }
            }
            Log("Given Parameters: " + string.Join(", ", e.Args));
            Log(string.Format("Parsed Parameters: ProcessId={0}, ProductId={1}, Version={2}, ProductStorageUrl={3}, ForceUpdate={4}, UpdateWhenAvailable={5}, SilentCheckOnly={6}, AutomaticallyCheckOnly={7}", productProcessId, name, version, productStorageUrl, forceUpdate, updateWhenAvailable, silentCheckOnly, automaticallyCheckOnly));


            try
            {
                var currentVersion = new CurrentVersion
                {
                    Version = version
                };

                Console.WriteLine($"Current product is '{name}' at version '{version}'");
                Log($"Current product is '{name}' at version '{version}'");
                var service = new SoftwareUpdateService(currentVersion, new SoftwareUpdateServiceSettings
                {
                    ProductId = name,
                    ProductStorageUrl = productStorageUrl
                });

                if (!string.IsNullOrEmpty(productStorageUrl))
                {
                    service.Settings.ProductStorageUrl = productStorageUrl;
                }

                // No process id means the product launched this instance to check.
                // DownloadAndInstallUpdates relaunches the updater with /ProductProcessId set to
                // the stored parent, and that new instance takes the else branch.
                if (productProcessId == null)
                {
                    Log("No process Id given => Check Mode");

                    OnlineVersion onlineVersion;
                    if (automaticallyCheckOnly)
                    {
                        // Returns null when the configured interval has not passed since the date
                        // stored in the registry, which ends with -98; otherwise it has already
                        // filled the service's cached list, so the call further down downloads
                        // nothing again.
                        onlineVersion = service.AutomaticallyCheckForUpdates();
                        if (onlineVersion == null)
                        {
                            Environment.ExitCode = -98;
                            Environment.Exit(Environment.ExitCode);
                            return;
                        }
                    }

                    // The parent process is stored so DownloadAndInstallUpdates can hand its id to
                    // the next updater instance.
                    var parentProcess = Process.GetProcessById(ProcessHelpers.ParentProcessId(Process.GetCurrentProcess()));
                    service.parentProcess = parentProcess;

                    Console.WriteLine($"Parent process is '{parentProcess.ProcessName}' with processId '{parentProcess.Id}'");
                    Log($"Parent process is '{parentProcess.ProcessName}' with processId '{parentProcess.Id}'");

                    onlineVersion = service.GetNextOnlineVersion();
                    // The list is sorted ascending, and GetNextOnlineVersion picks the first entry
                    // newer than the current version. Example: current 1.2 with online 1.1, 1.3
                    // and 2.0 gives 1.3, which is newer, so the code becomes 1 for Standard or 2
                    // for Beta. A null result yields -1.
                    if (onlineVersion == null || onlineVersion.IsOlderThan(currentVersion.Version))
                    {
                        Console.WriteLine("Only an older version is available, exiting with code -1");
                        Log("Only an older version is available, exiting with code -1");
                        Environment.ExitCode = -1;
                    }
                    else if (onlineVersion.IsNewerThan(currentVersion.Version))
                    {
                        Console.WriteLine("A newer version is available, exiting with code 1");
                        Log("A newer version is available, exiting with code 1");

                        if (onlineVersion.Type == SoftwareTypes.Standard)
                        {
                            Environment.ExitCode = 1;
                        }
                        else if (onlineVersion.Type == SoftwareTypes.Beta)
                        {
                            Environment.ExitCode = 2;
                        }
                        else
                        {
                            // Any other type of newer version ends in the catch below, with the
                            // exit code still -99.
                            throw new NotSupportedException();
                        }
                    }
                    else
                    {
                        Console.WriteLine("Only the same version is available, exiting with code 0");
                        Log("Only the same version is available, exiting with code 0");
                        Environment.ExitCode = 0;
                    }

                    if (silentCheckOnly)
                    {
                        // forceUpdate starts the update even when nothing newer was found, while
                        // updateWhenAvailable does so only when a newer version exists; the exit
                        // code set above is kept either way.
                        if (forceUpdate || (updateWhenAvailable && onlineVersion.IsNewerThan(currentVersion.Version)))
                        {
                            service.DownloadAndInstallUpdates(forceUpdate, updateWhenAvailable);
                        }
                    }
                    else
                    {
                        // The dialog is modal, and the exit code chosen above is still the one
                        // used when the process exits afterwards.
                        service.CheckForUpdatesAndShowDialog(null, IsDaldemexVersion);
                    }

                    Console.WriteLine("Exiting with code " + Environment.ExitCode);
                    Log("Exiting with code " + Environment.ExitCode);
                    Environment.Exit(Environment.ExitCode);
                }
                else
                {
                    Log("Process Id given => Update Mode");

                    // A value of 0 or below skips the lookup.
                    if (productProcessId != null && productProcessId > 0)
                    {
                        // If the process has already ended, the lookup throws, parentProcess stays
                        // unset and the dialog still opens.
                        try
                        {
                            var process = Process.GetProcessById((int)productProcessId);
                            service.parentProcess = process;

                            Console.WriteLine($"Product process is '{process.ProcessName}' with processId '{process.Id}'");
                            Log($"Product process is '{process.ProcessName}' with processId '{process.Id}'");
                        }
                        catch (Exception)
                        {
                        }
                    }
                    else
                    {
                        Console.WriteLine("No product process Id specified");
                        Log("No product process Id specified");
                    }

                    // Only this branch keeps the process running, with the dialog as main window,
                    // and only here is base.OnStartup called.
                    MainWindow = new DownloadAndUpdateDialog(service);
                    MainWindow.Show();
                    base.OnStartup(e);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception: " + ex.Message);
                Log("Exception: " + ex.Message, ex);
                Environment.Exit(Environment.ExitCode);
            }
        }
                
        /// <summary>
        /// Each line holds the date, the time to hundredths of a second and the message, separated
        /// by tabs.
        /// </summary>
        internal void Log(string log)
        {
            _logStream.WriteLine($"{DateTime.Now:yyyy-MM-dd}\t{DateTime.Now:HH:mm:ss.ff}\t{log}");
        }

        /// <summary>
        /// Appends only the stack trace, since callers already put ex.Message into log.
        /// </summary>
        internal void Log(string log, Exception ex)
        {
            _logStream.WriteLine($"{DateTime.Now:yyyy-MM-dd}\t{DateTime.Now:HH:mm:ss.ff}\t{log}\t{ex.StackTrace}");
        }
    }
}
