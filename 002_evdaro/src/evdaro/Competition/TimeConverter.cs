/*
 * Lets property grids and bindings edit a Time as text. Strings are parsed by the Time string
 * constructor, and a Time is written with three decimals (Precision.p1_1000). All other types are
 * left to the TypeConverter base.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace evdaro.Competition
{
    /// <summary>
    /// Converts a <see cref="Time"/> to and from its text, as property grids and bindings show it.
    /// </summary>
    public class TimeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string text)
            {
                // Any exception from the Time constructor is not caught here and reaches the
                // caller.
                return new Time(text, false);
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is Time time)
            {
                return time.ToString(Precision.p1_1000, false);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
