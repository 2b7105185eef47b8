/*
 * Owns a native handle and closes it through kernel32 CloseHandle when released. Handle values of
 * 0 and -1 count as invalid and are not passed to CloseHandle. The parameterless constructor lets
 * interop marshalling create the instance and fill in the handle. The IntPtr constructor takes
 * ownership of a handle that already exists.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;

namespace SoftwareUpdate
{
    [SuppressUnmanagedCodeSecurityAttribute()]
    [HostProtectionAttribute(SecurityAction.LinkDemand, MayLeakOnAbort = true)]
    internal sealed class SafeSnapshotHandle : SafeHandleMinusOneIsInvalid
    {
        [DllImport("kernel32.dll", EntryPoint = "CloseHandle", ExactSpelling = true, CharSet = CharSet.Auto, SetLastError = true)]
        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
        private static extern bool CloseHandle(IntPtr handle);

        internal SafeSnapshotHandle() : base(true)
        {
        }

        [SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
        internal SafeSnapshotHandle(IntPtr handle) : base(true)
        {
            base.SetHandle(handle);
        }

        /// <summary>
        /// Returns CloseHandle's result, and false tells the runtime that the release failed.
        /// </summary>
        override protected bool ReleaseHandle()
        {
            return CloseHandle(base.handle);
        }
    }
}
