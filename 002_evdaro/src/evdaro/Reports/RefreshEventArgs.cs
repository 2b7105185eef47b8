using System;
using System.Windows;

namespace evdaro.Reports
{
    /// <summary>
    /// Raised before a report run so the window can hand the report its data; setting Cancel stops
    /// the run.
    /// </summary>
    public class RefreshEventArgs : EventArgs
    {
        public RefreshEventArgs(ListLabel listLabel, FrameworkElement element)
        {
            ListLabel = listLabel;
            Element = element;
        }

        public ListLabel ListLabel { get; }
        public FrameworkElement Element { get; }
        public bool Cancel { get; set; }
    }
}
