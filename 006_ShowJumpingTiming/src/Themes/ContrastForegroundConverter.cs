/*
 * Picks a text brush that stays readable on a background brush. It takes the color and opacity of
 * a solid brush, or of the first stop of a gradient brush. It then computes a brightness weighted
 * by alpha and returns dark gray for bright backgrounds and white otherwise.
 */
using System;
using System.Data.Common;
using System.Data.Entity;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace ShowJumping.Timing.Themes
{
    public class ContrastForegroundConverter : IValueConverter
    {
        private static readonly Brush light = Brushes.White;
        /// <summary>
        /// Created once and shared by all conversions; returned for bright backgrounds.
        /// </summary>
        private static readonly Brush dark = new SolidColorBrush(Color.FromRgb(51, 51, 51));

        public Object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Color? color = null;
            double opacity = 0;

            if (value is SolidColorBrush)
            {
                var colorBrush = value as SolidColorBrush;
                color = colorBrush.Color;
                opacity = colorBrush.Opacity;
            }
            else if (value is GradientBrush)
            {
                var gradientBrush = value as GradientBrush;
                if (gradientBrush.GradientStops.Any())
                {
                    color = gradientBrush.GradientStops.First().Color;
                    opacity = gradientBrush.Opacity;
                }
            }


            // Null values, other brush types and gradients without stops all fall back to white
            // text.
            if (color == null)
            {
                return light;
            }

            var c = color.Value;
            // Effective alpha in 0..1 combines the color's own alpha with the brush opacity, e.g.
            // A=255 at opacity 0.5 gives 0.5.
            double destOpacity = c.A * opacity / 255;

            //calulate the average clourness
            double clourness = (c.R * 0.299 + c.G * 0.587 + c.B * 0.114) / 255 * destOpacity;

            // Example: opaque yellow (255,255,0) gives (76.2+149.7+0)/255 ≈ 0.886, above 0.5, so
            // dark text; the same yellow at half opacity gives about 0.443, so white.
            return clourness > 0.5 ? dark : light;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only one-way binding works; converting back throws.
            throw new NotSupportedException();
        }
    }
}
