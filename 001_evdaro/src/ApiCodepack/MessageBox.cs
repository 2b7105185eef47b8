/*
 * Shows a message to the user through the five-argument Show, which the shorter overloads call
 * with empty strings, Buttons.Ok and Icons.None for the values they lack. When
 * ApiCodepack.RunningOnVista is true, it builds a TaskDialog owned by the window returned by
 * ApiCodepack.GetActiveWindow. Otherwise it calls the Windows Forms MessageBox. Each path converts
 * the Buttons and Icons enums to its own library's types through a matching pair of private switch
 * methods.
 */
using Microsoft.WindowsAPICodePack.Dialogs;
using System;
using System.Windows.Forms;

namespace evdaro.ApiCodepack
{
    /// <summary>
    /// Provides a wrapper around the Vista task dialog box and falls back to System.Windows.Forms.MessageBox on older
    /// versions of Windows.
    /// </summary>
    public class MessageBox
    {
        /// <summary>
        /// A value added here also needs a case in TranslateButtons and TranslateTaskDialogButtons,
        /// or both throw NotSupportedException when it is shown.
        /// </summary>
        public enum Buttons
        {
            Ok,
            OkCancel,
            YesNo
        }

        /// <summary>
        /// A value added here also needs a case in TranslateIcon and TranslateIcons, or both throw
        /// NotSupportedException.
        /// </summary>
        public enum Icons
        {
            None,
            Information,
            Warning,
            Error
        }


        public static void Show(string text)
        {
            MessageBox.Show(text, "", "", Buttons.Ok, Icons.None);
        }

        public static void Show(string text, string caption, Buttons buttons, Icons icon)
        {
            MessageBox.Show(text, caption, "", buttons, icon);
        }

        public static void Show(string text, string caption, string footer, Buttons buttons, Icons icon)
        {
            if (ApiCodepack.RunningOnVista)
            {
                TaskDialog dialog = new TaskDialog();
                // The active window becomes the dialog's owner window.
                dialog.OwnerWindowHandle = ApiCodepack.GetActiveWindow();
                dialog.Caption = caption;
                dialog.Text = text;
                dialog.StandardButtons = TranslateTaskDialogButtons(buttons);
                dialog.Icon = TranslateIcons(icon);

                dialog.Show();
            }
            else System.Windows.Forms.MessageBox.Show(text, caption, TranslateButtons(buttons), TranslateIcon(icon));
        }

        private static MessageBoxIcon TranslateIcon(Icons icon)
        {
            switch (icon)
            {
                case Icons.None: return MessageBoxIcon.None;
                // Windows Forms uses older icon names: Asterisk shows the information icon,
                // Exclamation the warning icon and Hand the error icon.
                case Icons.Information: return MessageBoxIcon.Asterisk;
                case Icons.Warning: return MessageBoxIcon.Exclamation;
                case Icons.Error: return MessageBoxIcon.Hand;
                default: throw new NotSupportedException();
            }
        }

        private static TaskDialogStandardIcon TranslateIcons(Icons icon)
        {
            switch (icon)
            {
                case Icons.None: return TaskDialogStandardIcon.None;
                case Icons.Information: return TaskDialogStandardIcon.Information;
                case Icons.Warning: return TaskDialogStandardIcon.Warning;
                case Icons.Error: return TaskDialogStandardIcon.Error;
                default: throw new NotSupportedException();
            }
        }

        private static MessageBoxButtons TranslateButtons(Buttons buttons)
        {
            switch (buttons)
            {
                case Buttons.Ok: return MessageBoxButtons.OK;
                case Buttons.OkCancel: return MessageBoxButtons.OKCancel;
                case Buttons.YesNo: return MessageBoxButtons.YesNo;
                default: throw new NotSupportedException();
            }
        }

        private static TaskDialogStandardButtons TranslateTaskDialogButtons(Buttons buttons)
        {
            switch (buttons)
            {
                case Buttons.Ok: return TaskDialogStandardButtons.Ok;
                // Task dialog buttons are bit flags, so a set with more than one button is built
                // with a bitwise OR; Ok | Cancel shows both buttons.
                case Buttons.OkCancel: return TaskDialogStandardButtons.Ok | TaskDialogStandardButtons.Cancel;
                case Buttons.YesNo: return TaskDialogStandardButtons.Yes | TaskDialogStandardButtons.No;
                default: throw new NotSupportedException();
            }
        }
    }
}
