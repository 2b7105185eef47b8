using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using evdaro.Competition;

namespace evdaro.Communication.Timing
{
    /// <summary>
    /// Turns the lines a timing device sends into events. Fields are separated by blanks or
    /// commas, so both the Timy form " 0012 C1  12:34:56.7890" and the Duatron/Sport Timing form
    /// "C1,12:34:56.789,12" are read:
    /// <list type="bullet">
    /// <item>impulse: [bib] C&lt;n&gt; time [bib]; "C&lt;n&gt;X" clears the channel's last impulse; "S1"/"S2" start competition 1/2</item>
    /// <item>heartbeat: HB time (the device's time of day)</item>
    /// <item>bib staging: N bib (on course), U bib (off course)</item>
    /// <item>points: PTS value; seconds: SEC time</item>
    /// </list>
    /// A time is h:mm:ss[.ffff] (time of day). Any other line (status answers, echoes) raises no
    /// event and Process returns false.
    /// </summary>
    public class TimingEvents
    {
        private static readonly Regex channelPattern = new Regex(@"^(C\d+)(X?)$|^(S[12])$", RegexOptions.IgnoreCase);

        private readonly object sender;

        public event EventHandler<ChannelEventArgs> Channel;
        public event BibStagedEventHandler BibStaged;
        public event EventHandler<HeartbeatEventArgs> Heartbeat;
        public event EventHandler<SecondsOrPointsEventArgs> SecondsOrPointsReceived;

        public TimingEvents(object sender)
        {
            this.sender = sender;
        }

        public void OnChannel(ChannelEventArgs e)
        {
            Channel?.Invoke(sender, e);
        }

        public void OnHeartbeat(HeartbeatEventArgs e)
        {
            Heartbeat?.Invoke(sender, e);
        }

        public void OnBibStaged(int bib, StageTypes type)
        {
            BibStaged?.Invoke(sender, bib, type);
        }

        public void OnSecondsOrPoints(SecondsOrPointsEventArgs e)
        {
            SecondsOrPointsReceived?.Invoke(sender, e);
        }

        /// <summary>Raises the event the line stands for; false when it stands for none.</summary>
        public bool Process(string line)
        {
            if (line == null)
                return false;
            string[] fields = line.Split(new[] { ' ', ',', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            if (fields.Length < 2)
                return false;
            int number;
            switch (fields[0].ToUpperInvariant())
            {
                case "HB":
                    Time heartbeat = ParseTime(fields[1]);
                    if (heartbeat == null)
                        return false;
                    OnHeartbeat(new HeartbeatEventArgs { Heartbeat = heartbeat });
                    return true;
                case "N":
                case "U":
                    if (!int.TryParse(fields[1], NumberStyles.None, CultureInfo.InvariantCulture, out number))
                        return false;
                    OnBibStaged(number, fields[0].ToUpperInvariant() == "N" ? StageTypes.Staged : StageTypes.Unstaged);
                    return true;
                case "PTS":
                    decimal points;
                    if (!decimal.TryParse(fields[1], NumberStyles.Number, CultureInfo.InvariantCulture, out points))
                        return false;
                    OnSecondsOrPoints(new SecondsOrPointsEventArgs { Type = SecondsOrPointsEventArgs.Types.Points, Value = points });
                    return true;
                case "SEC":
                    Time seconds = ParseTime(fields[1]);
                    if (seconds == null)
                        return false;
                    OnSecondsOrPoints(new SecondsOrPointsEventArgs { Type = SecondsOrPointsEventArgs.Types.Seconds, Time = seconds, Value = seconds.TotalSeconds });
                    return true;
            }

            ChannelEventArgs impulse = null;
            Time time = null;
            int bib = 0;
            foreach (string field in fields)
            {
                Match match = channelPattern.Match(field);
                if (match.Success && impulse == null)
                {
                    impulse = new ChannelEventArgs();
                    if (match.Groups[3].Success)
                    {
                        impulse.Channel = match.Groups[3].Value.ToUpperInvariant();
                        impulse.ChannelType = impulse.Channel == "S1" ? ChannelTypes.Competition1Start : ChannelTypes.Competition2Start;
                    }
                    else
                    {
                        impulse.Channel = match.Groups[1].Value.ToUpperInvariant();
                        impulse.ChannelType = match.Groups[2].Length > 0 ? ChannelTypes.Clear : ChannelTypes.Impulse;
                    }
                }
                else if (field.Contains(":") && time == null)
                    time = ParseTime(field);
                else if (int.TryParse(field, NumberStyles.None, CultureInfo.InvariantCulture, out number))
                    bib = number;
                else
                    return false;
            }
            if (impulse == null || time == null)
                return false;
            impulse.Time = time;
            impulse.Bib = bib;
            OnChannel(impulse);
            return true;
        }

        /// <summary>A time of day h:mm:ss[.ffff] (or m:ss[.ffff]); null when it is none.</summary>
        private static Time ParseTime(string text)
        {
            string[] parts = text.Split(':');
            if (parts.Length < 2 || parts.Length > 3)
                return null;
            int hours = 0, minutes;
            decimal secs;
            int i = 0;
            if (parts.Length == 3 && !int.TryParse(parts[i++], NumberStyles.None, CultureInfo.InvariantCulture, out hours))
                return null;
            if (!int.TryParse(parts[i++], NumberStyles.None, CultureInfo.InvariantCulture, out minutes)
                || !decimal.TryParse(parts[i], NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out secs)
                || hours > 23 || minutes > 59 || secs >= 60)
                return null;
            return Time.FromTimeSpan(new TimeSpan(hours, minutes, 0) + TimeSpan.FromTicks((long)(secs * TimeSpan.TicksPerSecond)));
        }
    }
}
