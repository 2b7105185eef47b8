/*
 * Starts the server: it prepares the settings folder and file, builds the render manager and its
 * window, then opens both client listeners; on exit it closes them and saves the settings. The
 * window must be set on the render manager before the listeners start, because every manager call
 * runs through that window's dispatcher.
 */
using System;
using System.IO;
using System.Windows;
using evdaro.Logging;
using ScreensInternals;
using ScreensServer.Communication;
using ScreensServer.Presentation;

namespace ScreensServer
{
    /// <summary>
    /// The screens server: loads its settings (Documents\Screens\ScreensServer.xml), opens the
    /// render window and the two client ports (objects: ClientsPort, text lines: TextClientsPort).
    /// </summary>
    public class App : Application
    {
        private ServerSettings settings;
        private RenderManager renderManager;
        private ClientsCommunication clients;
        private TextClientsCommunication textClients;

        [STAThread]
        public static void Main()
        {
            new App().Run();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Screens");
            // Created first so that the settings file and the log both have their folder.
            Directory.CreateDirectory(folder);
            settings = evdaro.Settings.XMLSettings.LoadFromFile<ServerSettings>(Path.Combine(folder, "ScreensServer.xml"), e, null);
            settings.Save();

            renderManager = new RenderManager(settings, new Logging(null, folder, "ScreensServer", true));
            // Each log entry is also written to the trace output.
            renderManager.Log.LogOccured += (s, log) => System.Diagnostics.Trace.WriteLine(log.ToString());

            var renderWindow = new RenderWindow(renderManager);
            renderManager.RenderWindow = renderWindow;
            renderManager.SequenceDispatcher = new SequenceDispatcher(renderManager);
            MainWindow = renderWindow;
            renderWindow.SetPositionAndSize();
            renderWindow.Show();

            clients = new ClientsCommunication(renderManager, Dispatcher, settings.ClientsPort);
            clients.Connect();
            textClients = new TextClientsCommunication(renderManager, Dispatcher, settings.TextClientsPort);
            textClients.Connect();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // Null-conditional because OnStartup may have failed before these fields were set.
            clients?.Disconnect();
            textClients?.Disconnect();
            settings?.Save();
            base.OnExit(e);
        }
    }
}
