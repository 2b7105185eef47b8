/*
 * Sends text lines to the timing port and to the Timy USB device, and keeps each printed line in
 * an observable list. Nothing happens when printing to the timing device is switched off in
 * settings. Overloads add a bib column or format a timestamp, and two methods switch Timy print
 * impulses on or off.
 */
using System.Collections.ObjectModel;
using evdaro.Assorted;
using ShowJumping.Timing.Competition;

namespace ShowJumping.Timing.Communication
{
    public class Printer
    {
        private Timing timing;
        private App app;
        private ObservableCollection<string> lines;

        public Printer()
        {
            this.app = App.Current as App;
            this.timing = this.app.Timing;
            this.Lines = new ObservableCollection<string>();
        }

        public ObservableCollection<string> Lines
        {
            get
            {
                return this.lines;
            }
            set
            {
                this.lines = value;
            }
        }

        public void PrintLine(string line)
        {
            // When printing is off, the line is not added to Lines either.
            if (!this.app.Settings.PrintToTimingDevice)
                return;

            this.timing.TimingPort.PrintLine(line);
            this.Lines.Add(line);
            this.timing.TimyUsb.PrintLine(line);
        }

        public void PrintLine(int bib, Timestamp timestamp, string line)
        {
            // A bib of zero or below leaves the bib field empty, so the line starts with a comma.
            // Otherwise the bib text goes through Trim with width 3 and right alignment.
            line = (bib > 0 ? bib.ToString() : "").Trim(3, StringExtensions.enumAlignment.Right, ",", false) + "," + line;
            PrintLine(line);
        }

        public void PrintLine(int bib, string line)
        {
            PrintLine(bib, null, line);
        }

        public void EnableTimyPrintImpulses()
        {
            EnableDisableTimyPrintImpulses("A,1");
        }

        public void DisableTimyPrintImpulses()
        {
            EnableDisableTimyPrintImpulses("A,0");
        }

        private void EnableDisableTimyPrintImpulses(string enableDisableCommand)
        {
            if (!this.app.Settings.PrintToTimingDevice)
                return;

            this.timing.TimingPort.SendEncapsulated(enableDisableCommand);
            this.timing.TimyUsb.SendCommand(enableDisableCommand);
        }

        internal void PrintTimestamp(Timestamp timestamp)
        {
            // Builds "V,T" for Timy timestamps or "V,A" for others, then ",C,", the channel, ",Z,"
            // and the time.
            PrintLine("V," + (timestamp.Source == evdaro.Communication.Timing.TimestampSources.Timy ? "T" : "A") + ",C," +
                      timestamp.Channel + ",Z," + timestamp.Time);
        }
    }
}
