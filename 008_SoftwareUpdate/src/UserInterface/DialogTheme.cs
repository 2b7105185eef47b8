/*
 * Fills a window's resource dictionary with brushes under the SoftwareUpdate.* keys and sets the
 * window's background and foreground to match the theme its host provides. Apply looks for a
 * background/foreground pair under one set of resource names, then a second set, and otherwise
 * falls back to system colours. The chosen background decides light or dark, which in turn picks
 * the accent shades and the status colours. Accent brushes come, in order, from a host AccentColor
 * resource, host accent fill brushes, the system accent palette, or a built-in colour. Every
 * lookup goes through TryFindResource, so only resources the window can reach at call time are
 * found.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using SysBrushes = System.Windows.SystemColors;

namespace SoftwareUpdate.UserInterface {
    internal static class DialogTheme {
        /// <summary>
        /// Keys that Apply writes; any code or markup reading these brushes must use the same
        /// strings.
        /// </summary>
        public const string BackgroundBrushKey = "SoftwareUpdate.BackgroundBrush";
        public const string ForegroundBrushKey = "SoftwareUpdate.ForegroundBrush";
        public const string AltBackgroundBrushKey = "SoftwareUpdate.AltBackgroundBrush";
        public const string AltForegroundBrushKey = "SoftwareUpdate.AltForegroundBrush";
        public const string BorderBrushKey = "SoftwareUpdate.BorderBrush";
        public const string AccentBrushKey = "SoftwareUpdate.AccentBrush";
        public const string AccentHoverBrushKey = "SoftwareUpdate.AccentHoverBrush";
        public const string AccentForegroundBrushKey = "SoftwareUpdate.AccentForegroundBrush";
        public const string AccentTextBrushKey = "SoftwareUpdate.AccentTextBrush";
        public const string WarningBrushKey = "SoftwareUpdate.WarningBrush";
        public const string ErrorBrushKey = "SoftwareUpdate.ErrorBrush";
        public const string SuccessBrushKey = "SoftwareUpdate.SuccessBrush";

        /// <summary>
        /// Names of the seven accent shades in palette order; a name's position is its slot index
        /// in the registry palette.
        /// </summary>
        private static readonly string[] AccentPaletteNames = { "AccentColorLight3", "AccentColorLight2", "AccentColorLight1", "AccentColor", "AccentColorDark1", "AccentColorDark2", "AccentColorDark3" };

        /// <summary>
        /// Returns null when no resource named FontAwesomeFont is reachable from the element, or
        /// when that resource isn't a FontFamily.
        /// </summary>
        public static FontFamily GetIconFont(FrameworkElement element) {
            return element.TryFindResource("FontAwesomeFont") as FontFamily;
        }

        public static void Apply(Window window) {
            // compat is true only when both brushes are found. Finding one without the other
            // counts as absent and moves on to the next set of names.
            bool compat = TryGetPair(window, "BackgroundBrush", "ForegroundBrush", out var background, out var foreground);
            Brush alt = null, altFore = null;
            if (compat) {
                alt = window.TryFindResource("AltBackgroundBrush") as Brush;
                altFore = window.TryFindResource("AltForegroundBrush") as Brush;
            } else if (TryGetPair(window, "ApplicationBackgroundBrush", "TextFillColorPrimaryBrush", out background, out foreground)) {
                alt = window.TryFindResource("SolidBackgroundFillColorSecondaryBrush") as Brush;
                altFore = window.TryFindResource("TextFillColorSecondaryBrush") as Brush;
            } else {
                background = SysBrushes.WindowBrush;
                foreground = SysBrushes.WindowTextBrush;
            }
            // Secondary brushes missing after either resource branch, and both of them in the
            // system fallback, default to system brushes.
            alt = alt ?? SysBrushes.ControlBrush;
            altFore = altFore ?? SysBrushes.GrayTextBrush;
            bool dark = IsDark(background);
            // The AccentColor resource is consulted only when the first pair of names was found,
            // and it is used only if it is a Color, not a brush.
            System.Windows.Media.Color? accent = !compat ? null : window.TryFindResource("AccentColor") as System.Windows.Media.Color?;
            System.Windows.Media.Brush devBrush = window.TryFindResource("AccentFillColorDefaultBrush") as System.Windows.Media.Brush;
            // Picks a shade for contrast against the background: a lighter one on dark
            // backgrounds, a darker one on light backgrounds.
            System.Windows.Media.Color? hkcu = GetSystemAccentColor(dark ? "AccentColorLight2" : "AccentColorDark1");
            System.Windows.Media.Brush accentB, accentHover, onAccent, accentText;
            if (accent.HasValue) {
                var c = accent.Value;
                accentB = Solid(c);
                // A factor of 0.15 moves each channel 15% of the way toward 255, so a channel of 0
                // becomes 38 and a channel of 200 becomes 208.
                accentHover = Solid(Lighten(c, 0.15));
                onAccent = System.Windows.Media.Brushes.White;
                accentText = Solid(dark ? Lighten(c, 0.35) : c);
            } else if (devBrush != null) {
                accentB = devBrush;
                accentHover = window.TryFindResource("AccentFillColorSecondaryBrush") as System.Windows.Media.Brush ?? devBrush;
                onAccent = window.TryFindResource("TextOnAccentFillColorPrimaryBrush") as System.Windows.Media.Brush ?? System.Windows.Media.Brushes.White;
                accentText = window.TryFindResource("AccentTextFillColorPrimaryBrush") as System.Windows.Media.Brush ?? devBrush;
            } else if (hkcu.HasValue) {
                var hkcu2 = GetSystemAccentColor(dark ? "AccentColorLight3" : "AccentColorDark2");
                accentB = Solid(hkcu.Value);
                accentHover = Solid(hkcu2 ?? hkcu.Value);
                // On dark backgrounds the lighter shade is paired with black text; on light
                // backgrounds the darker shade is paired with white text.
                onAccent = dark ? System.Windows.Media.Brushes.Black : System.Windows.Media.Brushes.White;
                accentText = Solid(hkcu2 ?? hkcu.Value);
            } else {
                var fallback = System.Windows.Media.Color.FromRgb(0x00, 0x7A, 0xCC);
                accentB = Solid(fallback);
                accentHover = Solid(Lighten(fallback, 0.15));
                onAccent = System.Windows.Media.Brushes.White;
                accentText = Solid(dark ? Lighten(fallback, 0.35) : fallback);
            }
            // All twelve keys are written on every call, so running Apply again replaces earlier
            // values.
            window.Resources[BackgroundBrushKey] = background;
            window.Resources[ForegroundBrushKey] = foreground;
            window.Resources[AltBackgroundBrushKey] = alt;
            window.Resources[AltForegroundBrushKey] = altFore;
            // The border is translucent white on dark backgrounds and translucent black on light
            // ones.
            window.Resources[BorderBrushKey] = Solid(dark ? System.Windows.Media.Color.FromArgb(0x40, 0xFF, 0xFF, 0xFF) : System.Windows.Media.Color.FromArgb(0x30, 0x00, 0x00, 0x00));
            window.Resources[AccentBrushKey] = accentB;
            window.Resources[AccentHoverBrushKey] = accentHover;
            window.Resources[AccentForegroundBrushKey] = onAccent;
            window.Resources[AccentTextBrushKey] = accentText;
            window.Resources[WarningBrushKey] = Solid(dark ? System.Windows.Media.Color.FromRgb(0xFF, 0xB9, 0x00) : System.Windows.Media.Color.FromRgb(0xB0, 0x5E, 0x00));
            window.Resources[ErrorBrushKey] = Solid(dark ? System.Windows.Media.Color.FromRgb(0xFF, 0x6B, 0x6B) : System.Windows.Media.Color.FromRgb(0xC4, 0x2B, 0x1C));
            window.Resources[SuccessBrushKey] = Solid(dark ? System.Windows.Media.Color.FromRgb(0x6C, 0xCB, 0x5F) : System.Windows.Media.Color.FromRgb(0x10, 0x7C, 0x10));
            window.Background = background;
            window.Foreground = foreground;
        }

        /// <summary>
        /// Both outputs are always assigned, even when the result is false, which lets Apply reuse
        /// the same variables for its next attempt.
        /// </summary>
        private static bool TryGetPair(Window window, string backgroundKey, string foregroundKey, out Brush background, out Brush foreground) {
            background = window.TryFindResource(backgroundKey) as Brush;
            foreground = window.TryFindResource(foregroundKey) as Brush;
            return background != null && foreground != null;
        }

        /// <summary>
        /// First looks for a public static property of that name on SystemColors via reflection. A
        /// missing property, a non-Color value or any exception falls back to the registry palette.
        /// </summary>
        private static System.Windows.Media.Color? GetSystemAccentColor(string name) {
            try {
                var viaSystemColors = typeof(SysBrushes).GetProperty(name, BindingFlags.Public | BindingFlags.Static)?.GetValue(null) as System.Windows.Media.Color?;
                if (viaSystemColors != null) {
                    return viaSystemColors;
                }
            }
            catch (Exception) { }
            return GetRegistryAccentColor(name);
        }

        private static System.Windows.Media.Color? GetRegistryAccentColor(string name) {
            // DWord 0xAABBGGRR per color (accent at name index 3) in HKEY_CURRENT_USER\SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Accent
            try {
                int index = Array.IndexOf(AccentPaletteNames, name);
                // Returns null when the name is unknown, when the value is missing or not a byte
                // array, or when it is too short to hold that slot. For AccentColorDark1 (index
                // 4), the array needs at least 20 bytes.
                if (index < 0 || !(Microsoft.Win32.Registry.GetValue(@"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Explorer\Accent", "AccentPalette", null) is byte[] palette) || palette.Length < (index + 1) * 4) {
                    return null;
                }
                // Reads the slot's first three bytes as red, green and blue; the fourth byte is
                // ignored, so the colour is fully opaque.
                return System.Windows.Media.Color.FromRgb(palette[index * 4], palette[index * 4 + 1], palette[index * 4 + 2]);
            }
            catch (Exception) {
                return null;
            }
        }

        private static bool IsDark(Brush brush) {
            // Non-solid brushes such as gradients have no single colour to measure, so the system
            // window colour is used in their place.
            System.Windows.Media.Color color = (brush as SolidColorBrush)?.Color ?? SysBrushes.WindowColor;
            // A weighted luminance below 128 counts as dark; pure white scores 255 and black
            // scores 0.
            return 0.299 * color.R + 0.587 * color.G + 0.114 * color.B < 128;
        }

        private static System.Windows.Media.Color Lighten(System.Windows.Media.Color color, double amount) {
            // The cast truncates: lightening 100 by 0.15 gives 123.25, stored as 123. Alpha is
            // kept unchanged.
            return System.Windows.Media.Color.FromArgb(color.A, (byte)(color.R + (255 - color.R) * amount), (byte)(color.G + (255 - color.G) * amount), (byte)(color.B + (255 - color.B) * amount));
        }

        private static Brush Solid(System.Windows.Media.Color color) {
            SolidColorBrush brush = new SolidColorBrush(color);
            // Frozen brushes are immutable and can be shared across threads and resource lookups
            // without change notifications.
            brush.Freeze();
            return brush;
        }
    }
}
