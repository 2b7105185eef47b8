using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Data;

namespace evdaro.Wpf
{
    /// <summary>
    /// Converts a value to the target type by the type converters of the two types, else by
    /// IConvertible (e.g. byte to sbyte, string to an enum or a Brush).
    /// </summary>
    public class UniversalValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || targetType.IsInstanceOfType(value))
                return value;

            Type underlying = Nullable.GetUnderlyingType(targetType) ?? targetType;

            TypeConverter targetConverter = TypeDescriptor.GetConverter(underlying);
            if (targetConverter.CanConvertFrom(value.GetType()))
                return targetConverter.ConvertFrom(null, culture, value);

            TypeConverter sourceConverter = TypeDescriptor.GetConverter(value.GetType());
            if (sourceConverter.CanConvertTo(underlying))
                return sourceConverter.ConvertTo(null, culture, value, underlying);

            if (underlying.IsEnum)
                return Enum.ToObject(underlying, value);

            return System.Convert.ChangeType(value, underlying, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert(value, targetType, parameter, culture);
        }
    }
}
