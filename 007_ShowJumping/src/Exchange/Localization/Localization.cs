/*
 * Ties the shared localization helpers to this application's Strings resources and adapts them to
 * WPF bindings, XAML markup, property-grid attributes and enum conversion. The GetText overloads
 * resolve a key against Strings.ResourceManager, and every attribute and converter here routes its
 * lookup through them. The enum converter keeps one static dictionary that ConvertTo fills and
 * ConvertFrom reads, so turning display text back into an enum value only works after that value
 * has been converted to text at least once.
 */
using evdaro.Localization;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Windows.Data;

namespace ShowJumping.Exchange.Localization
{

    public class Localization : WpfLocalization
    {
        public override ResourceManager GetResourceManager()
        {
            return Strings.ResourceManager;
        }

        /// <summary>
        /// The params values are forwarded with the key, so callers can pass extra strings for the
        /// shared GetText to use.
        /// </summary>
        public static String GetText(String key, params string [] arr)
        {
            return GetText(Strings.ResourceManager, key, arr);
        }

        /// <summary>
        /// Looks up the key in EnglishCulture rather than the current culture.
        /// </summary>
        public static String GetEnglishText(String key, params string[] arr)
        {
            return GetText(Strings.ResourceManager, EnglishCulture, key, arr);
        }

        public static String TryGetText(String key, params string[] arr)
        {
            String text = GetText(Strings.ResourceManager, key, arr);
            // A result that begins with "---" is replaced by the key itself, so the caller gets
            // the raw key instead of that text.
            if (text.StartsWith("---"))
            {
                return key;
            }
            return text;
        }
    }


    public class LocalizationExtension : WpfLocalizationExtension
    {
        public LocalizationExtension(String localizationKey)
            : base(localizationKey)
        {
        }

        public override object ProvideValue(System.IServiceProvider serviceProvider)
        {
            // The text is resolved once, when the XAML is loaded; a later culture change does not
            // update this value.
            return WpfLocalization.GetText(Strings.ResourceManager, LocalizationKey);
        }
    }

    public class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        public LocalizedDescriptionAttribute([CallerMemberName] String descriptionKey = "")
        {
            // With CallerMemberName on a property named Height, the lookup key becomes
            // "HeightDescription".
            String key = descriptionKey + "Description";
            // Attribute constructors run when the attributes are read through reflection, so the
            // text follows the culture in effect at that time.
            DescriptionValue = Localization.GetText(key);
        }
    }

    public class LocalizedDisplayNameAttribute : DisplayNameAttribute
    {
        public LocalizedDisplayNameAttribute([CallerMemberName] String displayNameKey = "")
        {
            DisplayNameValue = Localization.GetText(displayNameKey);
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class LocalizedEnumDisplayNameAttribute : DisplayNameAttribute
    {
        public LocalizedEnumDisplayNameAttribute(string displayNameKey)
        {
            DisplayNameValue = Localization.GetText(displayNameKey);
        }
    }

    public class LocalizableEnumDisplayNameTypeConverter : EnumConverter
    {
        /// <summary>
        /// Static and shared by every converter instance and every enum type. Entries are keyed by
        /// the enum type's full name plus its displayed text, for example "Ns.Color" + "Rot", so
        /// equal texts in different enums do not collide.
        /// </summary>
        private static System.Collections.Generic.Dictionary<String, object> mappings = new System.Collections.Generic.Dictionary<String, object>();

        public LocalizableEnumDisplayNameTypeConverter(Type type) : base(type)
        { }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                if (value != null)
                {
                    // A value with no matching named field, such as an undefined number, gives
                    // null here and falls through to an empty string.
                    var fi = value.GetType().GetField(value.ToString());
                    if (fi != null)
                    {
                        var attributes = (DisplayNameAttribute[])fi.GetCustomAttributes(typeof(DisplayNameAttribute), false);

                        // Only the first DisplayNameAttribute counts; a missing or empty display
                        // name falls back to the enum member's name.
                        var translatedValue = attributes.Length > 0 && !String.IsNullOrEmpty(attributes[0].DisplayName) ? attributes[0].DisplayName : value.ToString();

                        // Recording the text here is what allows ConvertFrom to map it back later.
                        mappings[value.GetType().FullName + translatedValue] = value;

                        return translatedValue;
                    }
                }
                return string.Empty;
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Text that ConvertTo never produced for this enum type is handed to the base
            // EnumConverter, which parses member names.
            if (value != null && mappings.ContainsKey(EnumType.FullName + value.ToString()))
            {
                return mappings[EnumType.FullName + value.ToString()];
            }
            return base.ConvertFrom(context, culture, value);
        }
    }

    public class LocalizationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // first try value without parameter
            String key = value != null ? value.ToString() : null;
            // if value is null try parameter
            if (key == null)
            {
                key = parameter != null ? parameter.ToString() : null;
            }

            if (key != null)
            {
                return Localization.GetText(key);
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Binding back to the source is not supported; any two-way use throws here.
            throw new NotImplementedException();
        }
    }

    public class LocalizedCategoryAttribute : CategoryAttribute
    {
        public LocalizedCategoryAttribute(string categoryKey) : base(categoryKey) { }

        /// <summary>
        /// CategoryAttribute passes its key here to get the category text that is shown.
        /// </summary>
        protected override string GetLocalizedString(string value)
        {
            return Localization.GetText(value);
        }
    }
}
