using System;
using System.Runtime.InteropServices;

namespace evdaro.ApiCodepack
{
    /// <summary>
    /// What MessageBox asks before it takes the task dialog: whether the task dialog exists here
    /// (Windows Vista or later), and the window that should own it.
    /// </summary>
    public static class ApiCodepack
    {
        public static bool RunningOnVista
        {
            get
            {
                return System.Environment.OSVersion.Platform == PlatformID.Win32NT
                       && System.Environment.OSVersion.Version.Major >= 6;
            }
        }

        [DllImport("user32.dll")]
        public static extern IntPtr GetActiveWindow();
    }
}
