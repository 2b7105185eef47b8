using System;
using System.Windows.Controls;
using evdaro.Competition;

namespace evdaro.Communication.Timing
{
    public partial class Timing
    {
        /// <summary>
        /// Fills a combo box with the precisions a time or a points value can be shown in (the
        /// class settings window offers them for times and for points).
        /// </summary>
        public static void FillPrecision(ComboBox comboBox)
        {
            comboBox.ItemsSource = Enum.GetValues(typeof(Precision));
        }
    }
}
