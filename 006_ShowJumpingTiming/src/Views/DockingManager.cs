using System;
using System.IO;
using System.Linq;
using ShowJumping.Timing.Views;
using evdaro.Wpf;
using AvalonDock;
using System.Windows;
using System.Windows.Controls;
using evdaro.Logging;
using evdaro.Competition;
using System.Xml.Serialization;
using System.Windows.Markup;
using ShowJumping.Timing.Windows;
using ShowJumping.Timing.Competition;

namespace ShowJumping.Timing.Views
{
    /// <summary>
    /// Switches the main area between full-screen views and the docked timing workspace, and
    /// remembers which layout is active.
    /// </summary>
    public class DockingManager : evdaro.Wpf.DockingManager
    {

        #region Fields

        App application;

        #endregion

        #region Constructors

        /// <summary>
        /// Reads Application.Current at construction time, so an App must already exist when the
        /// manager is created.
        /// </summary>
        public DockingManager() : base()
        {

            // Anwendung ermitteln
            this.application = Application.Current as App;

        }

        #endregion

        #region DockingManager

        /// <summary>
        /// Das aktuelle Layout.
        /// </summary>
        public Layouts CurrentLayout;

        /// <summary>
        /// Öffnet das angegebene Layout.
        /// </summary>
        /// <param name="layout">Das Layout.</param>
        public void Show(Layouts layout)
        {

            // Fenster schließen
            this.Close();

            // Datenbank überprüfen
            if (this.application.Database != null)
            {

                // Datenbank initialisieren
                this.application.Database.Initialize();

            }

            // Layout überprüfen
            switch (layout)
            {

                // Laden
                case Layouts.Loading:

                    // Anzeigen
                    this.Show(new LoadingView());

                    // Beenden
                    break;

                // Hauptmenü
                case Layouts.MainMenu:

                    // Anzeigen
                    this.Show(new MainMenuWindow());

                    // Beenden
                    break;

                // Reiter
                case Layouts.Riders:

                    // Anzeigen
                    this.Show(new RidersWindow());

                    // Beenden
                    break;

                // Pferde
                case Layouts.Horses:

                    // Anzeigen
                    this.Show(new HorsesWindow());

                    // Beenden
                    break;

                // Klassen
                case Layouts.Classes:

                    // Anzeigen
                    this.Show(new ClassesWindow());

                    // Beenden
                    break;

                // Zeitfahren
                case Layouts.Timing:

                    // Datenbank ermitteln
                    this.application.Database.SelectedTournament.Initialize();

                    // Konfiguration vorbereiten
                    string configurationfilename = Path.Combine(this.application.DocumentsPath, "Timing.layout");

                    // Fenster registrieren
                    Type[] types = new Type[] { typeof(TimingWindow), typeof(LogWindow), typeof(TimingResultlistWindow), typeof(ImpulseHistoryWindow), typeof(TimingStartlistWindow), typeof(TimingDisplayWindow), typeof(TimingTotalResultlistWindow), typeof(TimingOverviewWindow), typeof(TimingTeamResultlistWindow), typeof(TimingTeamWindow) };

                    // Fenster anzeigen
                    this.Show(configurationfilename, types);

                    // Beenden
                    break;

                // Keine
                default:

                    // Beenden
                    break;

            }

            // Hilfe zum Fenster einstellen
            Help.SetTopWindowKeyword(layout == Layouts.Timing ? this.TimingWindow : this.Panes.First(), this.application.MainWindow);

            // Layout merken
            this.CurrentLayout = layout;

        }

        /// <summary>
        /// Gibt das Fenster zum Messen der Zeiten zurück.
        /// </summary>
        public TimingWindow TimingWindow
        {
            get
            {
                // Matches the exact type only, so a subclass of TimingWindow is not found. Returns
                // null when no timing pane is open, and callers check for that.
                return this.Panes.FirstOrDefault(x => x.GetType() == typeof(TimingWindow)) as TimingWindow;
            }
        }

        #endregion

        #region Layouts

        /// <summary>
        /// Auflistung der verfügbaren Layouts.
        /// </summary>
        public enum Layouts
        {

            /// <summary>
            /// Hauptmenü.
            /// </summary>
            MainMenu,

            /// <summary>
            /// Reiter.
            /// </summary>
            Riders,

            /// <summary>
            /// Pferde.
            /// </summary>
            Horses,

            /// <summary>
            /// Klassen.
            /// </summary>
            Classes,

            /// <summary>
            /// Zeitfahren.
            /// </summary>
            Timing,

            /// <summary>
            /// Laden.
            /// </summary>
            Loading,

        }

        #endregion

    }
}
