using System.Windows;
using System.Windows.Controls;

namespace Screens.Exchange.UserControls
{
    /// <summary>
    /// Text of a layout, shown with the element's font and colours.
    /// </summary>
    public class TextElement : ContentControl
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text", typeof(string), typeof(TextElement), new PropertyMetadata("", (d, e) => ((TextElement)d).Content = e.NewValue));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
    }
}
