/*
 * Finds a process's parent id by taking a Toolhelp snapshot of all processes through kernel32 and
 * walking its entries until one's id matches. The struct mirrors the native entry layout so the
 * walk functions can fill it in place. The using block releases the snapshot handle whether or not
 * a match is found.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace SoftwareUpdate
{
    internal static class ProcessHelpers
    {
        /// <summary>
        /// Asks for a snapshot of every process; the process id argument is ignored with this flag.
        /// </summary>
        private const uint TH32CS_SNAPPROCESS = 0x00000002;

        /// <summary>
        /// Sequential layout keeps the native field order; with CharSet.Auto, the string and the
        /// calls use the wide-character versions on current Windows.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct PROCESSENTRY32
        {
            public uint dwSize;
            public uint cntUsage;
            public uint th32ProcessID;
            /// <summary>
            /// IntPtr matches the pointer-sized native field: 4 bytes in a 32-bit process, 8 in a
            /// 64-bit one.
            /// </summary>
            public IntPtr th32DefaultHeapID;
            public uint th32ModuleID;
            public uint cntThreads;
            public uint th32ParentProcessID;
            public int pcPriClassBase;
            public uint dwFlags;
            /// <summary>
            /// 260 is MAX_PATH, the size of the native fixed character array.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szExeFile;
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern SafeSnapshotHandle CreateToolhelp32Snapshot(uint flags, uint processId);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool Process32First(SafeSnapshotHandle snapshot, ref PROCESSENTRY32 entry);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool Process32Next(SafeSnapshotHandle snapshot, ref PROCESSENTRY32 entry);

        /// <summary>
        /// The id of the process that started the given process, read from a process snapshot.
        /// </summary>
        internal static int ParentProcessId(Process process)
        {
            using (var snapshot = CreateToolhelp32Snapshot(TH32CS_SNAPPROCESS, 0))
            {
                // Win32Exception's default constructor picks up the last error, which SetLastError
                // = true keeps.
                if (snapshot.IsInvalid)
                    throw new System.ComponentModel.Win32Exception();

                // The native calls fail on an entry whose dwSize is not the struct's size, so it
                // is set before the first call.
                var entry = new PROCESSENTRY32 { dwSize = (uint)Marshal.SizeOf(typeof(PROCESSENTRY32)) };
                // Both walk calls return false once no entries remain, which ends the loop.
                for (var found = Process32First(snapshot, ref entry); found; found = Process32Next(snapshot, ref entry))
                {
                    if (entry.th32ProcessID == process.Id)
                        return (int)entry.th32ParentProcessID;
                }
            }
            // Reached when the walk ends without a match, for example when the process exited
            // before the snapshot was taken.
            throw new ArgumentException("Process not found in the process snapshot", nameof(process));
        }
    }
}
