using System.Windows;

namespace Screens.Exchange.UserControls
{
    /// <summary>
    /// Markup.Id: the address of an element in a layout when it has no Name (and no Tag).
    /// </summary>
    public static class Markup
    {
        public static readonly DependencyProperty IdProperty = DependencyProperty.RegisterAttached(
            "Id", typeof(string), typeof(Markup), new PropertyMetadata(null));

        public static string GetId(DependencyObject element)
        {
            return (string)element.GetValue(IdProperty);
        }

        public static void SetId(DependencyObject element, string value)
        {
            element.SetValue(IdProperty, value);
        }
    }
}
