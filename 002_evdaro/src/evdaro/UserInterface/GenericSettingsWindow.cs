using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;

namespace evdaro.UserInterface
{
    /// <summary>
    /// A dialog that edits a settings object in place in a property grid. The title is the caption;
    /// path, when given, names the property that is selected first.
    /// </summary>
    public class GenericSettingsWindow : Window
    {
        protected readonly System.Windows.Forms.PropertyGrid PropertyGrid;

        public GenericSettingsWindow(string title, object settings, string path)
        {
            Title = title ?? "";
            Width = 500;
            Height = 600;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            PropertyGrid = new System.Windows.Forms.PropertyGrid { SelectedObject = settings };

            var okButton = new Button { Content = "OK", IsDefault = true, IsCancel = true, Width = 80, Margin = new Thickness(4) };
            okButton.Click += (s, e) => Close();
            DockPanel.SetDock(okButton, Dock.Bottom);
            okButton.HorizontalAlignment = HorizontalAlignment.Right;

            var panel = new DockPanel();
            panel.Children.Add(okButton);
            panel.Children.Add(new WindowsFormsHost { Child = PropertyGrid });
            Content = panel;

            if (!string.IsNullOrEmpty(path))
                Loaded += (s, e) => SelectProperty(path);
        }

        private void SelectProperty(string name)
        {
            System.Windows.Forms.GridItem item = PropertyGrid.SelectedGridItem;
            while (item != null && item.Parent != null)
                item = item.Parent;
            if (item == null)
                return;
            System.Windows.Forms.GridItem found = Find(item, name);
            if (found != null)
                found.Select();
        }

        private static System.Windows.Forms.GridItem Find(System.Windows.Forms.GridItem item, string name)
        {
            if (item.PropertyDescriptor != null && item.PropertyDescriptor.Name == name)
                return item;
            return item.GridItems.Cast<System.Windows.Forms.GridItem>()
                       .Select(child => Find(child, name))
                       .FirstOrDefault(found => found != null);
        }
    }
}
