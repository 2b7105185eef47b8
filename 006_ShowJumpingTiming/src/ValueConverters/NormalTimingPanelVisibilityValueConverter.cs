/*
 * Shows the normal timing panel for every round whose class type is not Knockout, mirroring the
 * knockout-panel converter. A null or non-Round value collapses the panel instead of showing it.
 * Converting back throws NotSupportedException, so only one-way bindings work.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;
using ShowJumping.Timing.Competition;

namespace ShowJumping.Timing.ValueConverters
{
    public class NormalTimingPanelVisibilityValueConverter : IValueConverter
    {

        #region IValueConverter

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            // Ergebnis ermitteln
            Round round = value as Round;
            if (round == null)
                return System.Windows.Visibility.Collapsed;

            // Ergebnis zurückgeben
            return round.Class.Settings.Type == ClassTypes.Knockout ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            // Ausnahme auslösen
            throw new NotSupportedException();

        }

        #endregion

    }
}
