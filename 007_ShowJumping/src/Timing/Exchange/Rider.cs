using System;


namespace ShowJumping.Timing.Exchange
{
    /// <summary>
    /// Rider data is copied into each entry; RideId identifies the same rider across those copies.
    /// </summary>
    [Serializable()]
    public class Rider
    {
        /// <summary>
        /// Unique ID, mainly used as reference for Socket-Communication
        /// </summary>
        public int RideId { get; set; }

        /// <summary>
        /// Firstname
        /// </summary>
        public string Firstname { get; set; }

        /// <summary>
        /// Lastname
        /// </summary>
        public string Lastname { get; set; }

        /// <summary>
        /// Nation (Abbr.)
        /// </summary>
        public string Nation { get; set; }

        /// <summary>
        /// License number
        /// </summary>
        public string License { get; set; }
    }
}
