using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Windows.Forms;

namespace evdaro.UserInterface
{
    /// <summary>
    /// Property-grid editor for an image file name: the "..." button opens a file dialog for
    /// pictures, starting at the current file; cancelling keeps the old name.
    /// </summary>
    public class ImageFileNameEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            using (var dialog = new OpenFileDialog())
            {
                dialog.Filter = "Images (*.bmp;*.gif;*.jpg;*.jpeg;*.png;*.tif;*.tiff;*.emf;*.wmf)|*.bmp;*.gif;*.jpg;*.jpeg;*.png;*.tif;*.tiff;*.emf;*.wmf|All files (*.*)|*.*";
                string current = value as string;
                if (!string.IsNullOrEmpty(current))
                {
                    dialog.FileName = Path.GetFileName(current);
                    string folder = Path.GetDirectoryName(current);
                    if (!string.IsNullOrEmpty(folder))
                        dialog.InitialDirectory = folder;
                }
                return dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : value;
            }
        }
    }
}
