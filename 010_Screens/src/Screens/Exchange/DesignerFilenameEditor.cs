/*
 * Property-grid file-name editor whose open dialog lists only files ending in Designer.exe. The
 * filter is set after the base setup, so it replaces any filter the base applied.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Forms.Design;

namespace Screens.Exchange
{
    public class DesignerFilenameEditor : System.Windows.Forms.Design.FileNameEditor
    {
        protected override void InitializeDialog(System.Windows.Forms.OpenFileDialog openFileDialog)
        {
            base.InitializeDialog(openFileDialog);
            openFileDialog.Filter = "Designer (*Designer.exe)|*Designer.exe";
        }
    }
}
