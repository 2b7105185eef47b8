/*
 * Shows the knockout timing panel only when the bound round belongs to a class of type Knockout.
 * The normal-panel converter does the opposite, so exactly one of the two panels is visible for
 * any bound round. A null or non-Round value collapses the panel. Converting back throws
 * NotSupportedException, so only one-way bindings work.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;
using ShowJumping.Timing.Competition;

namespace ShowJumping.Timing.ValueConverters
{
    public class KnockoutTimingPanelVisibilityValueConverter : IValueConverter
    {

        #region IValueConverter

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            // Ergebnis ermitteln
            Round round = value as Round;
            if (round == null)
                return System.Windows.Visibility.Collapsed;

            // Ergebnis zurückgeben
            return round.Class.Settings.Type == ClassTypes.Knockout ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            // Ausnahme auslösen
            throw new NotSupportedException();

        }

        #endregion

    }
}
