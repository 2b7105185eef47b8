using System.Collections.Generic;

namespace evdaro.Assorted
{
    /// <summary>
    /// Named stopwatches for rough timing of steps; the empty name is the default one.
    /// </summary>
    public static class Stopwatch
    {
        private static readonly Dictionary<string, System.Diagnostics.Stopwatch> watches = new Dictionary<string, System.Diagnostics.Stopwatch>();

        /// <summary>
        /// (Re)starts the stopwatch of that name.
        /// </summary>
        public static void Start(string label = "")
        {
            lock (watches)
            {
                watches[label ?? ""] = System.Diagnostics.Stopwatch.StartNew();
            }
        }

        /// <summary>
        /// The format with "%1" replaced by the milliseconds since the named stopwatch started.
        /// </summary>
        public static string GetFinishTime(string format, string label = "")
        {
            System.Diagnostics.Stopwatch watch;
            lock (watches)
            {
                watches.TryGetValue(label ?? "", out watch);
            }
            long elapsed = watch?.ElapsedMilliseconds ?? 0;
            return (format ?? "%1").Replace("%1", elapsed + " ms");
        }
    }
}
