/*
 * Declares a window that only loads its XAML layout and has no code-behind logic of its own.
 */
using System.Windows;

namespace ShowJumping.Timing.Windows
{
    /// <summary>
    /// Interaktionslogik für UpdateDatabaseWindow.xaml
    /// </summary>
    public partial class UpdateDatabaseWindow : System.Windows.Window
    {
        public UpdateDatabaseWindow()
        {
            InitializeComponent();
        }
    }
}
