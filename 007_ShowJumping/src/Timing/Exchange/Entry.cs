using System;



namespace ShowJumping.Timing.Exchange
{
    /// <summary>
    /// One start of a horse and rider pair; Horse and Rider are null unless they are assigned.
    /// </summary>
    [Serializable()]
    public class Entry
    {

        /// <summary>
        /// Horses Ride Id
        /// </summary>
        public int RideId { get; set; }

        /// <summary>
        /// Startposition nr
        /// </summary>
        public int StartPosition { get; set; }

        /// <summary>
        /// Starting bib/ number
        /// </summary>
        public int Bib { get; set; }

        /// <summary>
        /// Reference to the horse
        /// </summary>
        public Horse Horse { get; set; }

        /// <summary>
        /// Reference tot the rider
        /// </summary>
        public Rider Rider { get; set; }


        /// <summary>
        /// Team name, left null when the entry rides individually.
        /// </summary>
        public string Team { get; set; }

        /// <summary>
        /// Entry's group number
        /// </summary>
        public int Group { get; set; }

    }
}
