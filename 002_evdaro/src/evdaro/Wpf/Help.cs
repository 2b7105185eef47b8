using System.Windows;
using System.Windows.Input;

namespace evdaro.Wpf
{
    /// <summary>
    /// The program's help file, opened with F1 at the keyword of the window on top.
    /// </summary>
    public static class Help
    {
        /// <summary>The compiled help file (.chm).</summary>
        public static string Filename { get; set; }

        private static string keyword;
        private static Window boundWindow;

        /// <summary>
        /// Makes F1 in mainWindow open the help at the keyword of topWindow (its Name, else its
        /// type's name).
        /// </summary>
        public static void SetTopWindowKeyword(FrameworkElement topWindow, Window mainWindow)
        {
            keyword = topWindow == null ? null
                : (string.IsNullOrEmpty(topWindow.Name) ? topWindow.GetType().Name : topWindow.Name);

            if (mainWindow == null || mainWindow == boundWindow)
                return;
            boundWindow = mainWindow;
            mainWindow.CommandBindings.Add(new CommandBinding(ApplicationCommands.Help, (s, e) => Show()));
        }

        /// <summary>Opens the help file at the current keyword.</summary>
        public static void Show()
        {
            if (string.IsNullOrEmpty(Filename))
                return;
            if (string.IsNullOrEmpty(keyword))
                System.Windows.Forms.Help.ShowHelp(null, Filename);
            else
                System.Windows.Forms.Help.ShowHelp(null, Filename, System.Windows.Forms.HelpNavigator.KeywordIndex, keyword);
        }
    }
}
