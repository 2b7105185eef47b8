// Stand-in for the Windows API Code Pack task dialog (Microsoft.WindowsAPICodePack.Dialogs), with
// the members evdaro.ApiCodepack.MessageBox calls. The Vista task dialog is not available here, so
// Show puts up a Windows Forms message box with the same caption, text, buttons and icon.
using System;
using System.Windows.Forms;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    [Flags]
    public enum TaskDialogStandardButtons
    {
        None = 0,
        Ok = 1,
        Yes = 2,
        No = 4,
        Cancel = 8,
    }

    public enum TaskDialogStandardIcon
    {
        None,
        Warning,
        Error,
        Information,
    }

    public enum TaskDialogResult
    {
        None,
        Ok,
        Yes,
        No,
        Cancel,
    }

    public class TaskDialog
    {
        public IntPtr OwnerWindowHandle { get; set; }
        public string Caption { get; set; }
        public string Text { get; set; }
        public TaskDialogStandardButtons StandardButtons { get; set; }
        public TaskDialogStandardIcon Icon { get; set; }

        public TaskDialogResult Show()
        {
            MessageBoxButtons buttons = MessageBoxButtons.OK;
            // Only OK, Yes/No or OK/Cancel can come up here, so Cancel given with Yes is dropped,
            // while the task dialog shows every standard button in the flags.
            if ((StandardButtons & TaskDialogStandardButtons.Yes) != 0)
                buttons = MessageBoxButtons.YesNo;
            else if ((StandardButtons & TaskDialogStandardButtons.Cancel) != 0)
                buttons = MessageBoxButtons.OKCancel;

            MessageBoxIcon icon = MessageBoxIcon.None;
            if (Icon == TaskDialogStandardIcon.Information) icon = MessageBoxIcon.Information;
            else if (Icon == TaskDialogStandardIcon.Warning) icon = MessageBoxIcon.Warning;
            else if (Icon == TaskDialogStandardIcon.Error) icon = MessageBoxIcon.Error;

            IWin32Window owner = OwnerWindowHandle != IntPtr.Zero ? new Owner(OwnerWindowHandle) : null;
            switch (MessageBox.Show(owner, Text, Caption, buttons, icon))
            {
                case DialogResult.OK: return TaskDialogResult.Ok;
                case DialogResult.Yes: return TaskDialogResult.Yes;
                case DialogResult.No: return TaskDialogResult.No;
                case DialogResult.Cancel: return TaskDialogResult.Cancel;
                default: return TaskDialogResult.None;
            }
        }

        private class Owner : IWin32Window
        {
            public Owner(IntPtr handle) { Handle = handle; }
            public IntPtr Handle { get; }
        }
    }
}
