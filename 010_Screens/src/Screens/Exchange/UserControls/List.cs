using System.Windows.Controls;

namespace Screens.Exchange.UserControls
{
    /// <summary>
    /// List of a layout: its rows come from the data context (a ListData's Table) through the
    /// ItemsSource binding and the ItemTemplate of the layout.
    /// </summary>
    public class List : ItemsControl
    {
    }
}
