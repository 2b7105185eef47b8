using System;
using System.Text.RegularExpressions;
using evdaro.Competition;

namespace evdaro.Logging
{
    public class LogEventArgs : EventArgs
    {
        private static readonly Regex timePattern = new Regex(@"\d{1,2}:\d{2}(:\d{2})?([.,]\d{1,4})?");

        public DateTime DateTime { get; set; } = DateTime.Now;
        public LogTypes Type { get; set; }
        public string Text { get; set; }
        public Exception Exception { get; set; }
        /// <summary>
        /// What the entry is about (e.g. a timestamp), for windows that act on an entry.
        /// </summary>
        public object Tag { get; set; }

        /// <summary>
        /// The first time of day written in the text (e.g. "12:03:45.120"), or null.
        /// </summary>
        public Time TimeWithinText
        {
            get
            {
                var match = timePattern.Match(Text ?? "");
                return match.Success ? new Time(match.Value, true) : null;
            }
        }

        public override string ToString()
        {
            string text = DateTime.ToString("HH:mm:ss") + "  " + Type + "  " + Text;
            if (Exception != null)
                text += " (" + Exception.Message + ")";
            return text;
        }
    }
}
