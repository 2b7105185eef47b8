using System;

using System.Collections.Generic;

namespace ShowJumping.Timing.Exchange
{
    /// <summary>
    /// Competition/class
    /// </summary>
    [Serializable()]
    public class Competition
    {
        /// <summary>
        /// Parameterless constructor is kept so the XML serializer can create the object; property
        /// initializers supply the non-null defaults.
        /// </summary>
        public Competition()
        { }


        /// <summary>
        /// RideId
        /// </summary>
        public int RideId { get; set; }

        /// <summary>
        /// Competition nr
        /// </summary>
        public int CompetitionNr { get; set; }

        /// <summary>
        /// Departement nr
        /// </summary>
        public int DepartementNr { get; set; }

        /// <summary>
        /// Alias
        /// </summary>
        public string Alias { get; set; }

        /// <summary>
        /// Competition name
        /// </summary>
        public string Name { get; set; } = "";

        /// <summary>
        /// Settings
        /// </summary>
        public ShowJumping.Timing.Competition.ClassSettings Settings { get; set; } = new ShowJumping.Timing.Competition.ClassSettings();

        /// <summary>
        /// Entries/competitors
        /// </summary>
        public List<Entry> Entries { get; set; } = new List<Entry>();

        /// <summary>
        /// Rounds
        /// </summary>
        public List<Round> Rounds { get; set; } = new List<Round>();

        /// <summary>
        /// Counts are read directly, so this throws if Entries or Rounds was set to null after
        /// construction.
        /// </summary>
        public override string ToString()
        {
            // For example, competition 12, department 3, named "Grand Prix", with 40 entries and 2
            // rounds, prints "Competition #12.3, Grand Prix, 40 entries, 2 rounds".
            return $"Competition #{CompetitionNr}.{DepartementNr}, {Name}, {Entries.Count} entries, {Rounds.Count} rounds";
        }
    }
}
