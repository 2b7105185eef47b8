/*
 * Converts a status to its numeric value and a number back to RoundCompetitorStatus. Neither
 * direction checks the range, so an index outside the enum still becomes a status, and a null
 * value throws.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;
using ShowJumping.Timing.Competition;

namespace ShowJumping.Timing.ValueConverters
{
    class StatusToIndexValueConverter : IValueConverter
    {

        #region IValueConverter

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (int)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (RoundCompetitorStatus)(int)value;
        }

        #endregion

    }
}
