using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace evdaro.Communication.Wpf
{
    /// <summary>
    /// Shows enum values by the DisplayNameAttribute of their fields (the field name when there is
    /// none) and reads those names back.
    /// </summary>
    public class LocalizableEnumDisplayNameTypeConverter : EnumConverter
    {
        // Shared by all enums, so keys start with the enum's full type name.
        private static readonly Dictionary<string, object> mappings = new Dictionary<string, object>();

        public LocalizableEnumDisplayNameTypeConverter(Type type) : base(type)
        {
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                var field = value == null ? null : value.GetType().GetField(value.ToString());
                if (field == null)
                    return string.Empty;
                var attributes = (DisplayNameAttribute[])field.GetCustomAttributes(typeof(DisplayNameAttribute), false);
                string text = attributes.Length > 0 && !string.IsNullOrEmpty(attributes[0].DisplayName) ? attributes[0].DisplayName : value.ToString();
                lock (mappings)
                    mappings[value.GetType().FullName + text] = value;
                return text;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value != null)
            {
                lock (mappings)
                    if (mappings.TryGetValue(EnumType.FullName + value, out object mapped))
                        return mapped;
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
}
