/*
 * Adapts the shared report base to this application. The constructor gives the base the
 * application's reports path, the report file name, the fixed "Reports.rdlc" name and the selected
 * tournament's report settings. Initialize sets whether exports are allowed in preview, runs the
 * base initialization, and then attaches the page-drawing handler. Derived reports such as the
 * team result list add their own variables first and then call AddVariables here, which appends
 * the tournament settings objects. Translations come from the main string resources, and exports
 * go to the application's exports folder.
 */
using ShowJumping.Timing.Communication;
using ShowJumping.Timing.Competition;
using ShowJumping.Exchange.Localization;
using evdaro.Competition;
using evdaro.Reports;
using combit.Reporting;
using combit.Reporting.DataProviders;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace ShowJumping.Timing.Reports
{
    public abstract class ListLabel : evdaro.Reports.ListLabel
    {

        #region Fields

        /// <summary>
        /// Cached in the constructor from Application.Current. The base call has already
        /// dereferenced Application.Current as App, so construction needs a running App with a
        /// selected tournament or it throws NullReferenceException.
        /// </summary>
        private App application;

        #endregion

        #region Constructors

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="ListLabel"/> Klasse.
        /// </summary>
        /// <param name="reportFilename">Der Dateiname des Berichts.</param>
        /// <param name="element">Das zu subtituiernde Element.</param>
        public ListLabel(string reportFilename, FrameworkElement element = null) : base((Application.Current as App).ReportsPath, reportFilename, "", "Reports.rdlc", element, (Application.Current as App).Database.SelectedTournament.Settings.ListLabel)
        {

            // Anwendung ermitteln
            this.application = Application.Current as App;

        }

        #endregion

        #region ListLabel

        /// <summary>
        /// Starting with demo data turns exports off in the preview; otherwise they are allowed.
        /// </summary>
        public override void Initialize()
        {

            // Vorschau mit Export vorbereiten
            this.AllowExportsInPreview = !this.application.StartWithDemoData;

            // Grundlegende Daten laden
            base.Initialize();

            // Zeichnen ereignis initialisieren (a run cancelled by Refresh has no LL)
            if (this.LL != null)
                this.LL.DrawPage += new DrawPageHandler(this.LL_DrawPage);

        }

        private void LL_DrawPage(object sender, DrawPageEventArgs e)
        {
        }

        /// <summary>
        /// Exposes the whole tournament settings object as WebPages and its ListLabel sub-settings
        /// as WebPageCode.
        /// </summary>
        protected override void AddVariables()
        {

            // Vormerkung
            this.AddVariables("WebPages", this.application.Database.SelectedTournament.Settings, null, 4);
            this.AddVariables("WebPageCode", this.application.Database.SelectedTournament.Settings.ListLabel, null, 4);

        }

        protected override void AddTranslations()
        {

            // Übersetzungen von der Hauptdatei übernehmen
            this.AddTranslations(Strings.ResourceManager);

        }

        /// <summary>
        /// Export files produced from the report preview are written to the application's exports
        /// folder.
        /// </summary>
        protected override string ExportDirectory
        {
            get
            {
                return this.application.ExportsPath;
            }
        }

        /// <summary>
        /// Both window title overrides below return null.
        /// </summary>
        protected override string MainWindowDesignerTitle
        {
            get
            {
                return null;
            }
        }

        protected override string MainWindowTitle
        {
            get
            {
                return null;
            }
        }

        protected override string ApplicationName
        {
            get
            {
                return "Olut Timing";
            }
        }

        #endregion

    }
}
