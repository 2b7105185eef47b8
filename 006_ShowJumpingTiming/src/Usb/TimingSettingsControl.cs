using System;
using System.Windows.Controls;
using System.Windows.Data;
using evdaro.Communication.Timing;

namespace ShowJumping.Timing.Usb
{
    /// <summary>
    /// Chooses the device of the timing settings it is bound to (DataContext: a TimingSettings)
    /// among the devices this edition offers, and raises DeviceChanged when the choice changes.
    /// </summary>
    public class TimingSettingsControl : ComboBox
    {
        public event EventHandler<TimingSettingsDeviceChangedEventArgs> DeviceChanged;

        public TimingSettingsControl()
        {
            ItemsSource = SupportedTimingDeviceFacade.GlobalSupportedDevices;
            SetBinding(SelectedItemProperty, new Binding(nameof(TimingSettings.Device)));
            SelectionChanged += (sender, e) => DeviceChanged?.Invoke(this, new TimingSettingsDeviceChangedEventArgs());
        }
    }
}
