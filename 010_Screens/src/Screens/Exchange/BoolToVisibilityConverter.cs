/*
 * Converts in both directions between bool and Visibility, configured by the converter parameter.
 * Each parameter token can switch on inversion or choose the Visibility used for false. A bool
 * input becomes a Visibility and a Visibility input becomes a bool, so ConvertBack just reuses
 * Convert.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Screens.Exchange
{
    public class BoolToVisibilityConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var invert = false;
            var visibilityInCaseFalse = Visibility.Collapsed;

            // The parameter is split on commas and spaces. Each token is tried as a bool, which
            // sets inversion, and as a Visibility name, which sets the false value, and later
            // tokens win. Example: "True,Hidden" maps true to Hidden and false to Visible.
            foreach (var param in (parameter?.ToString() ?? "").Split(new string[] { ",", " " }, StringSplitOptions.None))
            {
                var resultness = false;
                if (System.Boolean.TryParse(param, out resultness))
                {
                    invert = resultness;
                }

                var visibility = Visibility.Collapsed;
                if (System.Enum.TryParse(param, out visibility))
                {
                    visibilityInCaseFalse = visibility;
                }
            }

            if (value is System.Boolean)
            {
                var b = (bool)value;
                if (!invert)
                {
                    return b ? Visibility.Visible : visibilityInCaseFalse;
                }
                else
                {
                    return b ? visibilityInCaseFalse : Visibility.Visible;
                }
            }
            else if (value is Visibility)
            {
                // A Visibility input yields a bool, and only Visible counts as true. Hidden and
                // Collapsed both give false, or true when inverted.
                var visibility = (Visibility)value;
                if (!invert)
                {
                    return visibility == Visibility.Visible;
                }
                else
                {
                    return visibility != Visibility.Visible;
                }
            }

            // Any other value, null included, gives Visible, or the false Visibility when
            // inverted.
            return invert ? visibilityInCaseFalse : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Convert(value, targetType, parameter, culture);
        }
    }
}
