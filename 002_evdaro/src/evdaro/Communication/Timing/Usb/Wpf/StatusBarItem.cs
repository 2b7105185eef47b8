using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace evdaro.Communication.Timing.Usb.Wpf
{
    /// <summary>
    /// Shows whether a Timy is plugged in on a status-bar element, as evdaro.Communication.Wpf's
    /// StatusBarItem does for a port: green while a device is connected, red otherwise.
    /// </summary>
    public class StatusBarItem
    {
        private readonly FrameworkElement control;

        public StatusBarItem(DaldemexTimy timy, FrameworkElement control)
        {
            this.control = control;
            Show(timy.CountConnectedDevices > 0);
            timy.DeviceConnectionStateChanged += (sender, e) => Show(timy.CountConnectedDevices > 0);
        }

        private void Show(bool connected)
        {
            control.SetValue(TextElement.ForegroundProperty, connected ? Brushes.Green : Brushes.Red);
        }
    }
}
