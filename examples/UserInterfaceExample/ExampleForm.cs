/*
 * Builds a demonstration form from the library's Windows Forms controls with fixed sample data. On
 * first show it puts up a message box, moves the list's marking on one step and posts the new
 * position as a notice. The notice log file sits in the temporary folder and reaches the combo box
 * through the constructor.
 */
using System;
using System.IO;
using System.Windows.Forms;
using evdaro.UserInterface;
using evdaro.ApiCodepack;

namespace UserInterfaceExample
{
    /// <summary>
    /// A form with the evdaro Windows Forms controls: a FormHeader, a ListViewMarker that marks a
    /// block of riders, and a NotificationComboBox that receives notices and writes them to a log
    /// file. When shown it puts up the evdaro message box.
    /// </summary>
    public class ExampleForm : Form
    {
        public readonly FormHeader Header;
        public readonly ListViewMarker List;
        public readonly NotificationComboBox Notices;
        public readonly string NotificationFile;

        public ExampleForm(string notificationFile)
        {
            Text = "evdaro user interface";
            Width = 640;
            Height = 480;
            NotificationFile = notificationFile;

            List = new ListViewMarker { Dock = DockStyle.Fill, AutoResize = true };
            List.Columns.Add("No.", 60);
            List.Columns.Add("Rider", 240);
            List.Columns.Add("Horse", 240);
            for (int i = 1; i <= 12; i++)
                List.Items.Add(new ListViewItem(new[] { i.ToString(), "Rider " + i, "Horse " + i }));
            // Sets a block size of three of the twelve rows added above and starts the marking at
            // the first row.
            List.RowsForMarking = 3;
            List.MarkSelection(0);

            Notices = new NotificationComboBox { Dock = DockStyle.Bottom, NotificationFile = notificationFile };
            Header = new FormHeader { Title = "Class 1", Title2 = "12 riders" };

            // The list is added first because WinForms lays out docked controls from the last
            // added back to the first, so its Fill docking takes the space the notices at the
            // bottom and the header leave.
            Controls.Add(List);
            Controls.Add(Notices);
            Controls.Add(Header);

            Notices.NotifyAdd("Start list loaded", NotificationComboBox.enumCategory.Information);
            Notices.NotifyAdd("Timing not connected", NotificationComboBox.enumCategory.Warning);
        }

        [STAThread]
        public static void Main(string[] args)
        {
            string file = Path.Combine(Path.GetTempPath(), "UserInterfaceExample.log");
            var form = new ExampleForm(file);
            form.Shown += (s, e) =>
            {
                evdaro.ApiCodepack.MessageBox.Show("The start list of class 1 has 12 riders.", "Class 1",
                    evdaro.ApiCodepack.MessageBox.Buttons.Ok, evdaro.ApiCodepack.MessageBox.Icons.Information);
                // Runs after the message box call returns, so the notice reports the position
                // after Next.
                form.List.Next();
                form.Notices.NotifyAdd("Next block: rider " + form.List.CurrentPosition, NotificationComboBox.enumCategory.Information);
            };
            System.Windows.Forms.Application.Run(form);
        }
    }
}
