using System;
using System.ComponentModel;
using System.IO;
using evdaro.Communication;

namespace ScreensInternals
{
    /// <summary>
    /// Settings of the screens server (ScreensServer.xml in the server's documents folder).
    /// </summary>
    [Serializable]
    public class ServerSettings : evdaro.Settings.XMLSettings
    {
        /// <summary>
        /// Port of the ScreenClient connections (objects, Binary serialization as the client sends).
        /// </summary>
        public CommunicationSettings ClientsPort { get; set; } = CommunicationSettings.CreateTcpServer(6610, false);

        /// <summary>
        /// Port of the text clients (lines of TextPackets).
        /// </summary>
        public CommunicationSettings TextClientsPort { get; set; } = CommunicationSettings.CreateTcpServer(6611, false);

        /// <summary>
        /// Folder of the layout files; relative layout file names are taken from here.
        /// </summary>
        public string LayoutsFolder { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Screens", "Layouts");

        public string Description { get; set; } = "";

        public int RenderScreensLeft { get; set; }

        public int RenderScreensTop { get; set; }

        public int RenderScreenWidth { get; set; } = 1920;

        public int RenderScreenHeight { get; set; } = 1080;

        /// <summary>
        /// Layouts whose size differs from the render screen are scaled to it.
        /// </summary>
        public bool ScaleLayouts { get; set; } = true;

        /// <summary>
        /// Layouts are shown through the transition element.
        /// </summary>
        public bool UseTransition { get; set; }

        /// <summary>
        /// Milliseconds to wait before a layout is shown (used from 1 to 1000).
        /// </summary>
        public int ShowDelay { get; set; }

        public bool HideMouseCursor { get; set; }
    }
}
