/*
 * A drop-down list that can't be edited collects timestamped notices and flashes its background in
 * a colour chosen by category, fading back to the window colour on a 100 ms timer. NotifyAdd
 * appends and selects each notice, sets the flash colour and, when a log file is open, appends a
 * line to it and flushes. Assigning NotificationFile outside the designer closes any current
 * writer and opens the new file for appending. Dispose stops the timer and closes the writer.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;

namespace evdaro.UserInterface
{
    public class NotificationComboBox : ComboBox
    {
        /// <summary>
        /// Runs from construction for the life of the control; each tick moves BackColor one step
        /// toward notifyColorEnd.
        /// </summary>
        private Timer timerTurnBack;
        private StreamWriter sr = null;
        private Color notifyColorWarning = System.Drawing.Color.Orange;
        private Color notifyColorInformation = System.Drawing.Color.Blue;
        private Color notifyColorError = System.Drawing.Color.Red;
        private Color notifyColorEnd = System.Drawing.SystemColors.Window;
        /// <summary>
        /// Step size per colour channel per tick; a full 0-to-255 change in one channel takes 51
        /// ticks, about 5 seconds at 100 ms each.
        /// </summary>
        private byte deltaColor = 5;
        private string notificationFile = "";
        public NotificationComboBox()
            : base()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;
            timerTurnBack = new Timer();
            this.timerTurnBack.Interval = 100;
            this.timerTurnBack.Enabled = true;
            this.timerTurnBack.Tick += new EventHandler(timerTurnBack_Tick);
        }
        ~NotificationComboBox()
        {
            if (sr != null)
                sr.Close();

        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                timerTurnBack.Dispose();
                if (sr != null)
                    sr.Close();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// A mouse press ends any running flash at once instead of waiting for the fade.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            this.BackColor = notifyColorEnd;
        }
        public string NotificationFile
        {
            get { return notificationFile; }
            // In the designer no file is opened and only the name is stored. If opening the file
            // fails, the name falls back to "" and the previous writer has already been closed, so
            // later notices are shown but not logged.
            set
            {
                try
                {
                    if (!this.DesignMode)
                    {
                        SetNotificationFile(value);
                    }
                    notificationFile = value;
                }
                catch (Exception e)
                {
                    notificationFile = "";
                }
            }
        }
        /// <summary>
        /// Closes the previous writer first, so only one log file is held open; the true argument
        /// makes StreamWriter append to an existing file. If opening fails, the exception goes back
        /// to the setter and sr stays null.
        /// </summary>
        private void SetNotificationFile(string nfile)
        {
            if (sr != null)
                sr.Close();
            sr = null;
            sr = new StreamWriter(nfile, true);
            sr.WriteLine("------------------------------------------------------------");
            sr.WriteLine(DateTime.Now.ToLongDateString() + "\t" + DateTime.Now.ToLongTimeString());
            sr.WriteLine("------------------------------------------------------------");
        }
        /// <summary>
        /// Moves each BackColor channel by deltaColor toward the end colour, leaves equal channels
        /// unchanged, and clamps to 0..255 so FromArgb always gets valid values. Fading Orange
        /// (255,165,0) to white keeps red as it is, brings green to 255 after 18 ticks and blue to
        /// 255 after 51.
        /// </summary>
        private void timerTurnBack_Tick(object sender, EventArgs e)
        {
            int r = this.BackColor.R;
            int g = this.BackColor.G;
            int b = notifyColorEnd.B;
            if (notifyColorEnd.R < this.BackColor.R)
            {
                r = this.BackColor.R - deltaColor;
            }
            else if (notifyColorEnd.R > this.BackColor.R)
            {
                r = this.BackColor.R + deltaColor;
            }
            if (notifyColorEnd.G < this.BackColor.G)
            {
                g = this.BackColor.G - deltaColor;
            }
            else if (notifyColorEnd.G > this.BackColor.G)
            {
                g = this.BackColor.G + deltaColor;
            }
            if (notifyColorEnd.B < this.BackColor.B)
            {
                b = this.BackColor.B - deltaColor;
            }
            else if (notifyColorEnd.B > this.BackColor.B)
            {
                b = this.BackColor.B + deltaColor;
            }
            if (r < 0) r = 0;
            if (r > 255) r = 255;
            if (g < 0) g = 0;
            if (g > 255) g = 255;
            if (b < 0) b = 0;
            if (b > 255) b = 255;
            this.BackColor = Color.FromArgb(r, g, b);
        }
        public System.Drawing.Color NotifyColorWarning { get { return notifyColorWarning; } set { notifyColorWarning = value; } }
        public System.Drawing.Color NotifyColorInformation { get { return notifyColorInformation; } set { notifyColorInformation = value; } }
        public System.Drawing.Color NotifyColorError { get { return notifyColorError; } set { notifyColorError = value; } }
        /// <summary>
        /// Adds the entry as time, " ## ", text and selects it so the closed box shows the newest
        /// notice. The log line uses " *** " before the text for errors and warnings and " --- "
        /// for information.
        /// </summary>
        public void NotifyAdd(string text, enumCategory category)
        {
            this.Items.Add(DateTime.Now.ToLongTimeString() + " ## " + text);
            this.SelectedIndex = (this.Items.Count - 1);
            // A category outside the three named values leaves the background unchanged.
            switch (category)
            {
                case enumCategory.Error:
                    this.BackColor = notifyColorError; break;
                case enumCategory.Information:
                    this.BackColor = notifyColorInformation; break;
                case enumCategory.Warning:
                    this.BackColor = notifyColorWarning; break;
            }
            string text_cat = " --- ";
            if (category == enumCategory.Error || category == enumCategory.Warning)
            {
                text_cat = " *** ";
            }
            if (sr != null)
            {
                sr.WriteLine(DateTime.Now.ToLongTimeString() + " --- " + category.ToString() + text_cat + text);
                sr.Flush();
            }
        }
        public enum enumCategory
        {
            Warning = 0, Information = 1, Error = 2
        }

    }
}
