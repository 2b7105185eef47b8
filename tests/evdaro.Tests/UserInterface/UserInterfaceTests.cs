/*
 * Drives the Windows Forms controls of the user interface on a separate STA thread from
 * WindowsFormsThread and checks their layout, colours and notice log. The example form test shows
 * a form, pumps its messages, then lets a timer close the modal message box it opens. The
 * notification test writes to a temporary log file and reads it back while the box still holds it
 * open, which is why reading goes through ReadShared. Each test deletes its file only after Run
 * has returned.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using evdaro.UserInterface;
using Xunit;
using Category = evdaro.UserInterface.NotificationComboBox.enumCategory;

namespace evdaro.Tests.UserInterface
{
    public class UserInterfaceTests
    {
        /// <summary>
        /// Opens the file with FileShare.ReadWrite so it can be read while a notification box still
        /// has it open for writing.
        /// </summary>
        private static string ReadShared(string file)
        {
            using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
                return reader.ReadToEnd();
        }

        [Fact]
        public void ExampleFormShowsHeaderMarkedListNoticesAndMessageBox()
        {
            string file = Path.GetTempFileName();
            WindowsFormsThread.Run(() =>
            {
                using (var form = new UserInterfaceExample.ExampleForm(file))
                {
                    form.Show();
                    WindowsFormsThread.Pump(300);

                    Assert.Equal("Class 1", form.Header.Title);
                    Assert.True(form.Header.Visible && form.Header.Height == 50);
                    // The list fills the form, and its columns were spread over the width less 25 px.
                    int sum = form.List.Columns.Cast<ColumnHeader>().Sum(c => c.Width);
                    // Each column width may be rounded down by up to 1 px, so the sum may fall
                    // short of width less 25 by at most the column count.
                    Assert.InRange(sum, form.List.Width - 25 - form.List.Columns.Count, form.List.Width - 25);
                    Assert.Equal(12, form.List.Items.Count);
                    Assert.Equal(new[] { "Rider 1", "Rider 2", "Rider 3" },
                        form.List.CurrentEntries().Select(i => i.SubItems[1].Text));
                    Assert.Equal(form.List.ColorNext, form.List.Items[3].BackColor);
                    Assert.Equal(2, form.Notices.Items.Count);
                    Assert.EndsWith(" ## Timing not connected", form.Notices.Text);

                    // The message box takes the Windows Forms branch here; a timer in its modal
                    // loop closes it.
                    string shownCaption = null;
                    // Show below blocks in the message box's modal loop, so only a timer that
                    // ticks inside that loop can find and close the box.
                    var timer = new Timer { Interval = 200 };
                    timer.Tick += (s, e) =>
                    {
                        // The box is any open form other than the example form; until it appears,
                        // the tick does nothing and the timer keeps polling.
                        Form box = System.Windows.Forms.Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != form);
                        if (box == null) return;
                        timer.Stop();
                        shownCaption = box.Text;
                        box.Close();
                    };
                    timer.Start();
                    evdaro.ApiCodepack.MessageBox.Show("12 riders", "Class 1",
                        evdaro.ApiCodepack.MessageBox.Buttons.OkCancel, evdaro.ApiCodepack.MessageBox.Icons.Warning);
                    timer.Dispose();
                    Assert.Equal("Class 1", shownCaption);
                    form.Close();
                }
            });
            // The warning notice reaches the log file with the "***" marker that warnings carry.
            Assert.Contains("Warning *** Timing not connected", ReadShared(file));
            File.Delete(file);
        }

        [Fact]
        public void NotificationsTakeTheCategoryColourAndLogMarkerAndAppendPerSession()
        {
            string file = Path.GetTempFileName();
            WindowsFormsThread.Run(() =>
            {
                using (var box = new NotificationComboBox())
                {
                    box.NotificationFile = file;
                    box.NotifyAdd("warn", Category.Warning);
                    Assert.Equal(box.NotifyColorWarning, box.BackColor);
                    box.NotifyAdd("info", Category.Information);
                    Assert.Equal(box.NotifyColorInformation, box.BackColor);
                    box.NotifyAdd("fail", Category.Error);
                    Assert.Equal(box.NotifyColorError, box.BackColor);
                    Assert.Equal(3, box.Items.Count);
                    // The newest notice is the one selected, at index 2 after three adds.
                    Assert.Equal(2, box.SelectedIndex);

                    string[] lines = ReadShared(file).Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                    Assert.Equal(6, lines.Length);
                    Assert.StartsWith("-----", lines[0]);
                    Assert.EndsWith(" --- Warning *** warn", lines[3]);
                    Assert.EndsWith(" --- Information --- info", lines[4]);
                    Assert.EndsWith(" --- Error *** fail", lines[5]);

                    // A second file name starts a new session banner in append mode.
                    box.NotificationFile = file;
                    box.NotifyAdd("again", Category.Information);
                    lines = ReadShared(file).Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                    // Another banner of three lines plus one notice: 6 + 3 + 1 = 10.
                    Assert.Equal(10, lines.Length);
                    Assert.EndsWith(" --- Information --- again", lines[9]);

                    // A file that cannot be opened leaves no file name, and notices still show.
                    box.NotificationFile = Path.Combine(file + ".missing", "x.log");
                    // The directory does not exist, so the file cannot be created and the property
                    // reads back as empty.
                    Assert.Equal("", box.NotificationFile);
                    box.NotifyAdd("unlogged", Category.Information);
                    // The notice is still added to the list: four earlier notices plus this one
                    // gives 5.
                    Assert.Equal(5, box.Items.Count);
                    Assert.DoesNotContain("unlogged", ReadShared(file));
                }

                // Disposing the box closes its log file.
                var logging = new NotificationComboBox { NotificationFile = file };
                logging.Dispose();
                // FileShare.None succeeds only if no other handle to the file is open, so this
                // throws if Dispose left the log open.
                using (File.Open(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }
            });
            File.Delete(file);
        }

        [Fact]
        public void ListViewColumnsFollowTheWidthWhenAutoResizeIsOn()
        {
            WindowsFormsThread.Run(() =>
            {
                using (var list = new evdaro.UserInterface.ListView { Width = 425 })
                {
                    list.Columns.Add("a", 100);
                    list.Columns.Add("b", 300);
                    list.Width = 225;
                    // With AutoResize off, changing the width leaves the column widths alone.
                    Assert.Equal(new[] { 100, 300 }, list.Columns.Cast<ColumnHeader>().Select(c => c.Width));

                    list.AutoResize = true;
                    list.Width = 425;
                    // Columns are spread over the width less 25: 425 - 25 = 400 equals 100 + 300,
                    // so nothing changes.
                    Assert.Equal(new[] { 100, 300 }, list.Columns.Cast<ColumnHeader>().Select(c => c.Width));
                    list.Width = 225;
                    // 225 - 25 = 200, half of 400, so each column is halved.
                    Assert.Equal(new[] { 50, 150 }, list.Columns.Cast<ColumnHeader>().Select(c => c.Width));

                    // A column scaled under 10 px is held at 10.
                    list.Columns[0].Width = 5;
                    list.Columns[1].Width = 395;
                    list.Width = 125;
                    // 125 - 25 = 100 px over 400: 5 × 100 / 400 = 1.25 is raised to 10, and 395 ×
                    // 100 / 400 = 98.75 is cut to 98.
                    Assert.Equal(new[] { 10, 98 }, list.Columns.Cast<ColumnHeader>().Select(c => c.Width));
                }
            });
        }
    }
}
