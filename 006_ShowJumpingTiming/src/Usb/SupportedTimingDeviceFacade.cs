using System;
using System.Collections.Generic;
using evdaro.Communication.Timing;

namespace ShowJumping.Timing.Usb
{
    /// <summary>
    /// The timing devices this edition offers (the settings window sets the list for the DALDEMEX
    /// edition or the other before it builds its controls).
    /// </summary>
    public static class SupportedTimingDeviceFacade
    {
        public static List<Devices> GlobalSupportedDevices { get; set; }
    }

    /// <summary>
    /// Raised when another timing device is chosen in the settings window.
    /// </summary>
    public class TimingSettingsDeviceChangedEventArgs : EventArgs
    {
    }
}
