using System.ComponentModel;
using evdaro.Logging;

namespace evdaro.Communication.Timing
{
    /// <summary>
    /// The port of a timing device: every line it sends goes to LineReceived and, when it is an
    /// impulse, heartbeat, bib staging or points/seconds, to TimingEvents. Commands go out as
    /// encapsulated lines.
    /// </summary>
    public partial class Timing : Communication
    {
        public Timing(TimingSettings settings) : this(null, settings)
        {
        }

        public Timing(ISynchronizeInvoke invoke, TimingSettings settings) : base(invoke, settings)
        {
            TimingEvents = new TimingEvents(this);
        }

        public new TimingSettings Settings
        {
            get { return (TimingSettings)base.Settings; }
        }

        public TimingEvents TimingEvents { get; private set; }

        protected override void OnLineReceived(object sender, LineReceivedEventArgs e)
        {
            base.OnLineReceived(sender, e);
            if (!TimingEvents.Process(e.Line))
                OnLog(LogTypes.Information, "Line without impulse: " + e.Line);
        }

        /// <summary>Prints the line on the device's printer (Daldemex Timy devices only).</summary>
        public void PrintLine(string line)
        {
            if (Settings.IsDaldemexTimyDevice)
                SendEncapsulated(line);
        }
    }
}
