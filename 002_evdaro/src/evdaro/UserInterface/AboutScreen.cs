using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace evdaro.UserInterface
{
    /// <summary>
    /// The About dialog: the product's name, the program's version (when showVersion) and a text.
    /// </summary>
    public class AboutScreen : Window
    {
        public AboutScreen(string productId, string productName, string text, bool showVersion)
        {
            Title = productName;
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            var panel = new StackPanel { Margin = new Thickness(20) };
            panel.Children.Add(new TextBlock { Text = productName, FontSize = 18, FontWeight = FontWeights.Bold });
            if (showVersion)
            {
                Assembly assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
                panel.Children.Add(new TextBlock { Text = productId + " " + assembly.GetName().Version });
            }
            if (!string.IsNullOrEmpty(text))
                panel.Children.Add(new TextBlock { Text = text, TextWrapping = TextWrapping.Wrap, MaxWidth = 400 });

            var okButton = new Button { Content = "OK", IsDefault = true, IsCancel = true, Width = 80, Margin = new Thickness(0, 12, 0, 0), HorizontalAlignment = HorizontalAlignment.Right };
            okButton.Click += (s, e) => Close();
            panel.Children.Add(okButton);
            Content = panel;
        }
    }
}
