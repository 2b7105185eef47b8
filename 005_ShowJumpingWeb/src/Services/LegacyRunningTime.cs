using System;
using System.Linq;
using ShowJumping.Web.Exchange;

namespace ShowJumping.Web.Services
{
    /// <summary>
    /// The live-view clients (ClassViewModel before the reference-based change)
    /// still read riders' formatted Time string. Kept while webserver
    /// and clients don't all update at once.
    /// </summary>
    public static class LegacyRunningTime
    {
        /// <summary>
        /// Returns clones with Time computed at call time. Nulls, non-ticking riders and riders
        /// without a reference come back as the same instances, so stored riders are never altered.
        /// </summary>
        public static CurrentRider[] WithFormattedTime(CurrentRider[] riders)
        {
            if (riders == null)
            {
                return null;
            }

            var now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            return riders.Select(r =>
                {
                    if (r == null || !r.IsRunningTimeTicking || !r.RunningReferenceUtcMs.HasValue)
                    {
                        return r;
                    }

                    // same back-compat as the client buttons: without
                    // ShowMinutesAndSeconds the device displayed whole seconds
                    // only. Some clients (unrestricted-time down-counting rider)
                    // keep counting past zero as negative, so clamp at zero for
                    // the legacy field.
                    var ms = r.TicksDown
                        ? Math.Max(0, r.RunningReferenceUtcMs.Value - now)
                        : Math.Max(0, now - r.RunningReferenceUtcMs.Value);
                    var clone = r.Clone();
                    // Every formatted value ends with three spaces.
                    clone.Time = Format(ms, r.ShowMinutesAndSeconds) + "   ";
                    return clone;
                })
                .ToArray();
        }

        /// <summary>
        /// Truncates to whole seconds. Without minutes, 5,300 ms gives "5". With minutes, 9,000
        /// gives "9", 65,000 gives "1:05", 3,725,000 gives "1:02:05" and 3,600,000 gives "1:00:00".
        /// </summary>
        private static string Format(long ms, bool showMinutesAndSeconds)
        {
            var totalSeconds = ms / 1000;
            if (!showMinutesAndSeconds)
            {
                return totalSeconds.ToString();
            }

            var hours = totalSeconds / 3600;
            var minutes = totalSeconds % 3600 / 60;
            var seconds = totalSeconds % 60;
            var time = "";
            if (hours > 0)
            {
                time += hours + ":";
            }

            var padAfter = hours > 0;
            if (minutes == 0)
            {
                if (hours > 0)
                {
                    time += "00:";
                }
            }
            else if (minutes < 10)
            {
                time += (hours > 0 ? "0" + minutes : minutes.ToString()) + ":";
            }
            else
            {
                time += minutes + ":";
            }

            if (seconds < 10)
            {
                time += padAfter || minutes > 0 ? "0" + seconds : seconds.ToString();
            }
            else
            {
                time += seconds;
            }

            return time;
        }
    }
}
