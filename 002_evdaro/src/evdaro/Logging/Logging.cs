using System;
using System.ComponentModel;
using System.IO;
using evdaro.Assorted;

namespace evdaro.Logging
{
    /// <summary>
    /// The program's log: every entry raises LogOccured (on the thread of the synchronizing
    /// object), and entries logged with writeToFile go to a daily file in the folder.
    /// </summary>
    public class Logging
    {
        public static Logging DefaultLogging { get; set; }

        private readonly ISynchronizeInvoke synchronizeInvoke;
        private readonly string folder;
        private readonly string name;
        private readonly bool fileLogging;
        private readonly object fileLock = new object();

        public event EventHandler<LogEventArgs> LogOccured;

        /// <param name="folder">Where the daily files are written.</param>
        /// <param name="name">Start of the file names, e.g. "Timing" gives Timing_2024-05-01.log.</param>
        /// <param name="fileLogging">Whether entries are written to files at all.</param>
        public Logging(ISynchronizeInvoke synchronizeInvoke, string folder, string name, bool fileLogging)
        {
            this.synchronizeInvoke = synchronizeInvoke;
            this.folder = folder;
            this.name = name;
            this.fileLogging = fileLogging;
        }

        public void Log(string text)
        {
            Log(LogTypes.Information, text);
        }

        public void LogLine(string text)
        {
            Log(LogTypes.Information, text);
        }

        public void Log(LogTypes type, string text, object tag = null, bool writeToFile = false)
        {
            Write(new LogEventArgs { Type = type, Text = text, Tag = tag }, writeToFile);
        }

        public void Log(string text, Exception exception, object tag = null, bool writeToFile = false)
        {
            Write(new LogEventArgs { Type = LogTypes.Exception, Text = text, Exception = exception, Tag = tag }, writeToFile);
        }

        private void Write(LogEventArgs e, bool writeToFile)
        {
            if (writeToFile && fileLogging && !string.IsNullOrEmpty(folder))
            {
                try
                {
                    lock (fileLock)
                    {
                        string file = Path.Combine(folder, name + "_" + e.DateTime.ToString("yyyy-MM-dd") + ".log");
                        string line = e.DateTime.ToString("yyyy-MM-dd HH:mm:ss.fff") + "\t" + e.Type + "\t" + e.Text;
                        if (e.Exception != null)
                            line += System.Environment.NewLine + e.Exception.ToCombinedString();
                        File.AppendAllText(file, line + System.Environment.NewLine);
                    }
                }
                catch (IOException)
                {
                    // A log file that cannot be written must not stop the program.
                }
            }

            Events.OnEvent(LogOccured, this, e, synchronizeInvoke);
        }
    }
}
