/*
 * A serializable container for one class's state: its arena id, password and name, the most recent
 * start, result and team result lists, the riders currently on course, change timestamps and
 * display text. Clone and ToString are its only behaviour.
 */
using System;

namespace ShowJumping.Web.Exchange
{
    [Serializable]
    public class Class
    {
        public string ArenaId { get; set; }
        public string Password { get; set; }
        public string Name { get; set; }
        public Startlist RecentStartlist { get; set; }
        public Startlist RecentRidersToCome { get; set; }
        public Resultlist RecentResultlist { get; set; }
        public TeamResultlist RecentTeamResultlist { get; set; }
        public CurrentRider[] CurrentRiders { get; set; }
        public DateTime LastCurrentRidersChanged { get; set; }
        public DateTime LastClassChanged { get; set; }
        public bool RunningTime { get; set; }
        public string Message { get; set; }
        public string Paragraph { get; set; }
        public int TournamentNr { get; set; }
        public string CompetitionNr { get; set; }
        public string DepartementNr { get; set; }

        public Class()
        {

        }

        /// <summary>
        /// MemberwiseClone is shallow, so the clone shares the same list objects and the same
        /// CurrentRiders array. Reassigning a property on one copy leaves the other alone, but
        /// editing a shared list or array element shows in both.
        /// </summary>
        public Class Clone()
        {
            return (Class)this.MemberwiseClone();
        }

        public override string ToString()
        {
            // Returns Name as is, so the result is null until Name is set.
            return this.Name;
        }
    }
}
