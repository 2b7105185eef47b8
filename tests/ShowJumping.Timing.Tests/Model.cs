using evdaro.Competition;
using ShowJumping.Timing.Competition;

namespace ShowJumping.Timing.Tests
{
    /// <summary>
    /// Builds a tournament in memory the way the program joins it: class and rounds, entries in
    /// the rounds' original start lists, then Class.Initialize (each round's Initialize).
    /// </summary>
    internal static class Model
    {
        public static Time S(double seconds) => new Time((int)System.Math.Round(seconds * 10000));

        public static Class NewClass(ClassTypes type, params Tables[] tables) => NewClass(new Tournament(), type, tables);

        public static Class NewClass(Tournament tournament, ClassTypes type, params Tables[] tables)
        {
            var klasse = new Class { Tournament = tournament, Name = "Class" };
            klasse.Settings.Type = type;
            klasse.Settings.TimePrecision = Precision.p1_100;
            klasse.Settings.PointsPrecision = Precision.p1_100;
            tournament.Classes.Add(klasse);
            foreach (var table in tables)
            {
                var round = new Round { Class = klasse, Position = klasse.Rounds.Count + 1 };
                round.Settings.Table = table;
                round.Settings.TimePenaltyUnit = S(1);
                round.Settings.TimePenaltyPoints = 1;
                klasse.Rounds.Add(round);
            }
            return klasse;
        }

        public static RoundCompetitor Enter(Round round, int bib, string team = null)
        {
            var comp = new RoundCompetitor
            {
                Round = round,
                Bib = bib,
                StartPosition = round.OriginalStartlist.Count + 1,
                Rider = new Rider { Lastname = "Rider" + bib },
                Horse = new Horse { Name = "Horse" + bib, HeadNr = bib.ToString() },
                Team = team,
            };
            round.OriginalStartlist.Add(comp);
            return comp;
        }

        /// <summary>The same rider and horse in a later round, as the next round's start list holds them.</summary>
        public static RoundCompetitor EnterAgain(Round round, RoundCompetitor previous)
        {
            var comp = Enter(round, previous.Bib, previous.Team);
            comp.Rider = previous.Rider;
            comp.Horse = previous.Horse;
            return comp;
        }

        /// <summary>Start at 100 s of the day, finish after runtime; faults as entered.</summary>
        public static void Ride(RoundCompetitor comp, double runtime, decimal faults = 0)
        {
            comp.PointsOrFaults = faults;
            comp.Start = S(100);
            comp.Finish = S(100 + runtime);
        }
    }
}
