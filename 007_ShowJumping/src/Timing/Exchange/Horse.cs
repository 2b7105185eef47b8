using System;

namespace ShowJumping.Timing.Exchange
{
    /// <summary>
    /// Horse data travels by value inside each entry, so RideId is what links repeated copies of
    /// the same horse.
    /// </summary>
    [Serializable()]
    public class Horse
    {
        /// <summary>
        /// Unique ID, mainly used as reference for Socket-Communication
        /// </summary>
        public int RideId { get; set; }

        /// <summary>
        /// HeadNr, RelNr
        /// </summary>
        public string HeadNr { get; set; }

        /// <summary>
        /// Name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Descendant Name
        /// </summary>
        public string Descendant { get; set; }

        /// <summary>
        /// Owner
        /// </summary>
        public string Owner { get; set; }

    }
}
