/*
 * Builds, in code, a dialog that maps each titled spreadsheet column to one of the caller's column
 * profiles. The caller first calls OpenWorkbook, which loads the ExcelWorkbook and adds one combo
 * box per title. LoadColumnMapping may then preselect choices from a saved file. On OK,
 * ApplyChoices rewrites Workbook.Mapping from the combo boxes before DialogResult ends the dialog,
 * and SaveColumnMapping can write that mapping to a file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace evdaro.Excel
{
    /// <summary>
    /// The import dialog for a spreadsheet: one line per column of the file, with its title and a
    /// choice of the caller's column profiles (menu items: Header shown, Tag the key kept in the
    /// mapping file). OK keeps the choice; the caller then reads Workbook.Rows.
    /// </summary>
    public class ExcelImportWindow : Window
    {
        private readonly List<MenuItem> columnProfiles;
        private readonly StackPanel columnsPanel = new StackPanel();
        /// <summary>
        /// One combo box per column index, with the same keys as Workbook.Titles; LoadColumnMapping
        /// relies on this when it looks up a combo box by mapping key.
        /// </summary>
        private readonly Dictionary<int, ComboBox> choices = new Dictionary<int, ComboBox>();

        public ExcelImportWindow(List<MenuItem> columnProfiles)
        {
            this.columnProfiles = columnProfiles;
            Title = "Excel";
            Width = 500;
            Height = 600;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            Button okButton = new Button { Content = "OK", IsDefault = true, Width = 80, Margin = new Thickness(4) };
            // The mapping is applied before DialogResult is set, because setting it closes a
            // dialog shown with ShowDialog.
            okButton.Click += (sender, e) => { ApplyChoices(); DialogResult = true; };
            Button cancelButton = new Button { Content = "Cancel", IsCancel = true, Width = 80, Margin = new Thickness(4) };
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(okButton);
            buttons.Children.Add(cancelButton);
            DockPanel.SetDock(buttons, Dock.Bottom);

            DockPanel panel = new DockPanel();
            panel.Children.Add(buttons);
            panel.Children.Add(new ScrollViewer { Content = columnsPanel });
            Content = panel;
        }

        public ExcelWorkbook Workbook { get; private set; }

        /// <summary>Reads the file; a file that cannot be read is reported and gives false.</summary>
        public bool OpenWorkbook(string fileName)
        {
            try
            {
                Workbook = new ExcelWorkbook(fileName);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, Title, MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            // Columns are shown only after a successful load, and the other members use Workbook,
            // so OpenWorkbook must have returned true before they are called.
            ShowColumns();
            return true;
        }

        public void LoadColumnMapping(string fileName)
        {
            // Profiles are keyed by their Tag as text; two profiles with the same Tag make
            // ToDictionary throw.
            Workbook.LoadMapping(fileName, columnProfiles.ToDictionary(p => Convert.ToString(p.Tag), p => (object)p));
            foreach (KeyValuePair<int, object> mapped in Workbook.Mapping)
                choices[mapped.Key].SelectedItem = ((MenuItem)mapped.Value).Header;
        }

        public void SaveColumnMapping(string fileName)
        {
            Workbook.SaveMapping(fileName, profile => Convert.ToString(((MenuItem)profile).Tag));
        }

        private void ShowColumns()
        {
            foreach (KeyValuePair<int, string> title in Workbook.Titles)
            {
                ComboBox choice = new ComboBox { Width = 200, Margin = new Thickness(4) };
                // The empty first item leaves the column unmapped, because ApplyChoices finds no
                // profile whose Header matches it.
                choice.Items.Add("");
                foreach (MenuItem profile in columnProfiles)
                    choice.Items.Add(profile.Header);
                choices[title.Key] = choice;
                StackPanel line = new StackPanel { Orientation = Orientation.Horizontal };
                line.Children.Add(new TextBlock { Text = title.Value, Width = 200, Margin = new Thickness(4) });
                line.Children.Add(choice);
                columnsPanel.Children.Add(line);
            }
        }

        private void ApplyChoices()
        {
            // Cleared first, so a column switched back to the empty item loses its earlier
            // mapping.
            Workbook.Mapping.Clear();
            foreach (KeyValuePair<int, ComboBox> choice in choices)
            {
                // Matched by Header, so when two profiles share a Header the first in the list is
                // taken.
                MenuItem profile = columnProfiles.FirstOrDefault(p => Equals(p.Header, choice.Value.SelectedItem));
                if (profile != null)
                    Workbook.Mapping[choice.Key] = profile;
            }
        }
    }
}
