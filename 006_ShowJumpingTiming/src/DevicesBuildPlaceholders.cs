// Placeholder while the views are not built: App names the docking manager of the views. Drop
// this file when src/Views/DockingManager.cs joins the build.
namespace ShowJumping.Timing.Views
{
    public class DockingManager
    {
    }
}

namespace ShowJumping.Timing
{
    // Placeholder while the main window is not built: the licence checks colour its licence menu
    // items. Drop this when src/MainWindow.xaml joins the build.
    public class MainWindow : System.Windows.Window
    {
        internal System.Windows.Controls.MenuItem CyreniaAtLicenseMenuItem = new System.Windows.Controls.MenuItem();
        internal System.Windows.Controls.MenuItem DaldemexLicenseMenuItem = new System.Windows.Controls.MenuItem();
    }
}
