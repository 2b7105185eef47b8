/*
 * Resolves Filename against the folder of XamlFilename and loads that file as the picture; an
 * empty name or a missing file clears the picture.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Screens.Exchange.UserControls
{
    /// <summary>
    /// Picture of a layout from the file Filename; a relative file name is taken from the folder
    /// of the layout's XAML file (XamlFilename).
    /// </summary>
    public class ImageElement : Image
    {
        public static readonly DependencyProperty FilenameProperty = DependencyProperty.Register(
            "Filename", typeof(string), typeof(ImageElement), new PropertyMetadata(null, (d, e) => ((ImageElement)d).OnFilenameChanged()));

        public string Filename
        {
            get { return (string)GetValue(FilenameProperty); }
            set { SetValue(FilenameProperty, value); }
        }

        /// <summary>
        /// Read only when Filename changes, so it must be set before Filename for a relative name
        /// to resolve against it.
        /// </summary>
        public string XamlFilename { get; set; }

        internal string FullFilename(string filename)
        {
            if (string.IsNullOrEmpty(filename) || Path.IsPathRooted(filename) || string.IsNullOrEmpty(XamlFilename))
            {
                return filename;
            }

            // For example, XamlFilename C:\L\main.xaml with filename pics\a.png gives
            // C:\L\pics\a.png; rooted names, and any name when XamlFilename is empty, come back
            // unchanged.
            return Path.Combine(Path.GetDirectoryName(XamlFilename), filename);
        }

        protected virtual void OnFilenameChanged()
        {
            var file = FullFilename(Filename);
            Source = !string.IsNullOrEmpty(file) && File.Exists(file) ? new BitmapImage(new Uri(Path.GetFullPath(file))) : null;
        }
    }
}
