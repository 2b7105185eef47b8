/*
 * Flattens a competitor into a row of plain report fields: bib, team, horse details and rider
 * details. The two constructors copy the same fields, one from a class-level competitor and one
 * from a round-level competitor. A missing horse or rider, or a missing value on one of them,
 * becomes an empty string rather than null, so report templates get text for those columns.
 */
using ShowJumping.Timing.Competition;

namespace ShowJumping.Timing.Reports
{
    class ReportItem
    {

        #region Properties

        public int Bib { get; set; }

        public string Team { get; set; }

        public string HorseHeadNr { get; set; }

        public string HorseName { get; set; }

        public string HorseDescendant { get; set; }

        public string RiderCode { get; set; }

        public string RiderName { get; set; }

        public string RiderLastname { get; set; }

        public string RiderFirstname { get; set; }

        public string RiderNation { get; set; }

        public string RiderClub { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// The ?. and ?? pair yields "" when Horse or Rider is null, for example a competitor with
        /// no horse assigned. Bib and Team are copied as they are. A null competitor throws
        /// NullReferenceException on the first assignment.
        /// </summary>
        public ReportItem(ClassCompetitor competitor)
        {
            this.Bib = competitor.Bib;
            this.Team = competitor.Team;
            this.HorseHeadNr = competitor.Horse?.HeadNr ?? "";
            this.HorseName = competitor.Horse?.Name ?? "";
            this.HorseDescendant = competitor.Horse?.Descendant ?? "";
            this.RiderCode = competitor.Rider?.Code ?? "";
            this.RiderName = competitor.Rider?.NameForOutput ?? "";
            this.RiderLastname = competitor.Rider?.Lastname ?? "";
            this.RiderFirstname = competitor.Rider?.Firstname ?? "";
            this.RiderClub = competitor.Rider?.Club ?? "";
            this.RiderNation = competitor.Rider?.Nation ?? "";
        }

        /// <summary>
        /// This constructor is protected, so only derived row types can build a row from a round
        /// competitor. Its field mapping matches the public constructor line for line, so a change
        /// to one mapping belongs in both.
        /// </summary>
        protected ReportItem(RoundCompetitor competitor)
        {
            this.Bib = competitor.Bib;
            this.Team = competitor.Team;
            this.HorseHeadNr = competitor.Horse?.HeadNr ?? "";
            this.HorseName = competitor.Horse?.Name ?? "";
            this.HorseDescendant = competitor.Horse?.Descendant ?? "";
            this.RiderCode = competitor.Rider?.Code ?? "";
            this.RiderName = competitor.Rider?.NameForOutput ?? "";
            this.RiderLastname = competitor.Rider?.Lastname ?? "";
            this.RiderFirstname = competitor.Rider?.Firstname ?? "";
            this.RiderClub = competitor.Rider?.Club ?? "";
            this.RiderNation = competitor.Rider?.Nation ?? "";
        }

        #endregion

    }
}
