/*
 * Property-grid file-name editor whose open dialog lists only .xaml layout files. The filter is
 * set after the base setup, so it replaces any default filter.
 */
using System.Windows;
using System.Windows.Forms.Design;

namespace Screens.Exchange
{
    public class XamlFilenameEditor : System.Windows.Forms.Design.FileNameEditor
    {
        protected override void InitializeDialog(System.Windows.Forms.OpenFileDialog openFileDialog)
        {
            base.InitializeDialog(openFileDialog);
            openFileDialog.Filter = "Layout (*.xaml)|*.xaml";
        }
    }
}
