using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace evdaro.Wpf
{
    /// <summary>
    /// Small helpers of the WPF views: the program's working folder, and the element beside
    /// another in the same panel (a pair of check boxes in one template).
    /// </summary>
    public static class Assorted
    {
        /// <summary>The current directory, without a trailing separator.</summary>
        public static string GetCurrentDirectory()
        {
            return System.IO.Directory.GetCurrentDirectory().TrimEnd(System.IO.Path.DirectorySeparatorChar);
        }

        /// <summary>The first element of type T after the element in its panel; null if none.</summary>
        public static T FindNext<T>(FrameworkElement element) where T : FrameworkElement
        {
            return FindSibling<T>(element, 1);
        }

        /// <summary>The last element of type T before the element in its panel; null if none.</summary>
        public static T FindPrevious<T>(FrameworkElement element) where T : FrameworkElement
        {
            return FindSibling<T>(element, -1);
        }

        private static T FindSibling<T>(FrameworkElement element, int step) where T : FrameworkElement
        {
            Panel panel = VisualTreeHelper.GetParent(element) as Panel;
            if (panel == null)
                return null;
            for (int i = panel.Children.IndexOf(element) + step; i >= 0 && i < panel.Children.Count; i += step)
            {
                if (panel.Children[i] is T sibling)
                    return sibling;
            }
            return null;
        }
    }
}
