/*
 * Snapshot of server time together with change markers, username and arena id. Unlike the other
 * types here, it is not marked Serializable.
 */
using System;

namespace ShowJumping.Web.Exchange
{
    public class Ping
    {
        public string ServerTime { get; set; }
        public string ServerTimeShort { get; set; }
        public long ServerUtcMs { get; set; }
        public long ClassChanged { get; set; }
        public long CurrentRiderChanged { get; set; }
        public string Username { get; set; }
        public string ArenaId { get; set; }

        public Ping()
        {
            // Both strings use local 24-hour time, while ServerUtcMs is UTC milliseconds since the
            // Unix epoch. DateTime.Now is read twice, so 14:05:59.999 then 14:06:00.001 gives
            // 14:05:59 and 14:06.
            this.ServerTime = DateTime.Now.ToString("HH:mm:ss");
            this.ServerTimeShort = DateTime.Now.ToString("HH:mm");
            this.ServerUtcMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }
    }
}
