/*
 * Code-behind for the main menu view. The constructor loads the XAML-defined content, and the
 * Loaded handler stores the running App instance in the application field.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using evdaro.Competition;
using evdaro.Wpf;
using ShowJumping.Timing.Reports;

namespace ShowJumping.Timing.Views
{
    public partial class MainMenuWindow : WindowBase
    {

        #region Fields

        /// <summary>
        /// Null until Loaded fires. It stays null if the current application is not an App.
        /// </summary>
        App application;

        #endregion

        #region Constructors

        public MainMenuWindow() : base()
        {

            // Laden
            this.InitializeComponent();

        }

        #endregion

        #region MainMenuWindow

        void MainMenuWindow_Loaded(object sender, RoutedEventArgs e)
        {

            // Anwendung ermitteln
            application = Application.Current as App;

        }

        #endregion

    }
}
