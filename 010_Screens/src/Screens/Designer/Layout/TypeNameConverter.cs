/*
 * One-way WPF value converter that shows the short runtime type name of a bound value, or the text
 * "null" when the value is null; converting back throws NotSupportedException.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;

namespace Screens.Designer.Layout
{
    public class TypeNameConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Type.Name has no namespace and keeps the generic arity suffix, so a List<int> shows
            // as "List`1".
            return value?.GetType().Name ?? "null";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
