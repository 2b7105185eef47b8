using System;
using System.Windows;
using System.Windows.Interop;

namespace SoftwareUpdate
{
    static class UiHelper
    {
        /// <summary>
        /// Sets the owner to the WPF main window, or else to the first open WinForms form through
        /// its native handle. Any failure leaves the window unowned.
        /// </summary>
        internal static void SetOwner(Window window)
        {
            try
            {
                window.Owner = Application.Current?.MainWindow;

                // If Application.Current is null, we have a WinForms application, and must find a Windows Forms window to be owner
                if (window.Owner == null)
                    if (System.Windows.Forms.Application.OpenForms.Count > 0)
                    {
                        var handle = System.Windows.Forms.Application.OpenForms[0].Handle;
                        var owner = new WindowInteropHelper(window) { Owner = handle };
                    }

                // With only a native owner, Owner stays null, so the startup location is left
                // unchanged.
                if (window.Owner != null) window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            catch (Exception)
            {
            }
        }
    }
}
