using System;
using System.Globalization;
using System.Resources;
using System.Windows.Markup;

namespace evdaro.Localization
{
    /// <summary>
    /// Base of a program's localization: texts come from the program's resource manager.
    /// </summary>
    public abstract class WpfLocalization
    {
        public static CultureInfo EnglishCulture { get; } = new CultureInfo("en");

        public abstract ResourceManager GetResourceManager();

        /// <summary>Text of the key in the current UI culture, formatted with the arguments.</summary>
        public static string GetText(ResourceManager resourceManager, string key, params object[] args)
        {
            return GetText(resourceManager, CultureInfo.CurrentUICulture, key, args);
        }

        /// <summary>
        /// Text of the key in the culture, formatted with the arguments; a key without text gives
        /// "---key---".
        /// </summary>
        public static string GetText(ResourceManager resourceManager, CultureInfo culture, string key, params object[] args)
        {
            string text = resourceManager.GetString(key, culture);
            if (text == null)
                return "---" + key + "---";
            return args != null && args.Length > 0 ? string.Format(culture, text, args) : text;
        }
    }

    /// <summary>
    /// XAML markup extension that shows the text of a localization key; each program's extension
    /// gives the value from its own resources.
    /// </summary>
    public abstract class WpfLocalizationExtension : MarkupExtension
    {
        public string LocalizationKey { get; set; }

        protected WpfLocalizationExtension(string localizationKey)
        {
            LocalizationKey = localizationKey;
        }
    }

    /// <summary>
    /// Texts of the framework's own menus (report context menu).
    /// </summary>
    public static class Strings
    {
        public static string Print => "Print";
        public static string PdfExport => "PDF export";
        public static string Design => "Design";
    }
}
