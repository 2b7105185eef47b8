/*
 * Copies competitions from an exchange event into the selected tournament: classes, their rounds,
 * and the first round's start list with riders and horses. The event overload passes each non-null
 * competition to the single-competition overload. That overload finds or creates the class, fills
 * it, saves, and refreshes the tournament's rider and horse order. The class overload updates
 * rounds by position and hands the entries to the start-list overload. The start-list overload
 * matches riders, horses and competitors by RideId and removes competitors that are no longer
 * listed.
 */
namespace ShowJumping.Timing.Import
{
    using ShowJumping.Timing.Exchange;
    using System.Linq;
    using System.Windows;
    using Competition = ShowJumping.Timing.Competition;

    public class RideImport : BaseImport
    {

        public RideImport(Competition.DatabaseContext database)
            : base(database)
        {
        }

        //starts importing all competitions in event...
        public void Import(Event ev)
        {
            foreach (Exchange.Competition c in ev.Competitions.Where(a => a != null))
                Import(c);
            // Null competitions are not imported; only their count is reported, in a single error
            // box.
            int notNull = ev.Competitions.Count(a => a == null);
            if (notNull > 0) MessageBox.Show("Es wurden " + notNull + " Prüfungen im Turnier nicht importiert (wenden Sie sich bitte an support@timing-support.example)!", "Ordner nicht korrekt", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        //starts importing indiv competition in tournament...
        public void Import(Exchange.Competition exchangeCompetition)
        {
            Competition.Tournament t = database.SelectedTournament;
            // A RideId of 0 or less never matches, so such a competition always gets a new class,
            // added to both the tournament and database.Classes.
            Competition.Class c = t.Classes.FirstOrDefault(a => exchangeCompetition.RideId > 0 && a.RideId == exchangeCompetition.RideId);
            if (c == null)
            {
                c = new Competition.Class();
                c.Tournament = t;
                t.Classes.Add(c);
                database.Classes.Add(c);
            }
            Import(exchangeCompetition, c);
            ((Competition.DatabaseContext)evdaro.Application.Entity.DatabaseContext.CurrentDatabaseContext).SaveChanges();
            database.SelectedTournament.SortRidersAndHorses();
            // An empty property name tells WPF bindings that every property of the class may have
            // changed.
            c.OnPropertyChanged("");
        }

        public void Import(Exchange.Competition exchangeCompetition, Competition.Class competitionClass)
        {
            competitionClass.RideId = exchangeCompetition.RideId;
            competitionClass.Name = exchangeCompetition.Name;
            competitionClass.Description = exchangeCompetition.Alias;
            competitionClass.CompetitionNrString = exchangeCompetition.CompetitionNr.ToString();
            competitionClass.DepartementNrString = exchangeCompetition.DepartementNr.ToString();
            competitionClass.Settings = exchangeCompetition.Settings;

            int count = 0;
            // Rounds are matched by order: the nth exchange round updates the nth existing round,
            // and a new round is appended once existing ones run out. Existing rounds beyond the
            // exchange's count are left unchanged.
            foreach (Round r in exchangeCompetition.Rounds)
            {
                Competition.Round round = (count < competitionClass.Rounds.Count) ? competitionClass.Rounds[count] : null;
                if (round == null)
                {
                    round = new Competition.Round();
                    round.Class = competitionClass;
                    competitionClass.Rounds.Add(round);
                }

                round.RideId = r.RideId;
                round.Name = r.Name;
                round.Position = count + 1;
                // The incoming settings get fresh copies of this round's current obstacles,
                // carrying only the number and default value, before they replace the round's
                // settings. Obstacles set up locally therefore survive, while every other setting
                // comes from the exchange.
                r.Settings.Obstacles = new System.Collections.Generic.List<Competition.RoundObstacle>();
                foreach (Competition.RoundObstacle obstacle in round.Settings.Obstacles)
                {
                    Competition.RoundObstacle obstacle2 = new Competition.RoundObstacle
                    {
                        DefaultValue = obstacle.DefaultValue,
                        ObstacleNr = obstacle.ObstacleNr,
                    };
                    r.Settings.Obstacles.Add(obstacle2);
                }
                round.Settings = r.Settings;
                // Missing times are filled so that later code finds non-null values: an empty Time
                // here, and Time.Zero for the manual limit below.
                if (round.Settings.TimeAllowed == null)
                    round.Settings.TimeAllowed = new evdaro.Competition.Time();

                // Only the first round receives entries, and only when there are any; an empty
                // entry list leaves its start list untouched.
                if (count == 0 && exchangeCompetition.Entries.Count > 0)
                {
                    // Keeps existing competitors whose RideId appears among the entries; the new
                    // collection below copies that filtered set as the round's start list.
                    System.Collections.Generic.IEnumerable<Competition.RoundCompetitor> previousStartlist = round.OriginalStartlist.Where(a => exchangeCompetition.Entries.FirstOrDefault(e => e.RideId == a.RideId) != null);

                    round.OriginalStartlist = new System.Collections.ObjectModel.ObservableCollection<Competition.RoundCompetitor>(previousStartlist);
                    Import(exchangeCompetition.Entries, round);
                }
                if (round.Settings.ManualTimeLimit == null)
                    round.Settings.ManualTimeLimit = evdaro.Competition.Time.Zero;
                count++;
            }
            ((Competition.DatabaseContext)evdaro.Application.Entity.DatabaseContext.CurrentDatabaseContext).SaveChanges();
        }

        //start importing riders and horses in startlist...
        public void Import(System.Collections.Generic.List<Entry> rideEntries, Competition.Round currentRound)
        {
            foreach (Entry e in rideEntries)
            {
                //rider
                Competition.Rider rider = currentRound.Class.Tournament.Riders.FirstOrDefault(a => a.RideId == e.Rider.RideId);
                if (rider == null)
                {
                    rider = new Competition.Rider();
                    currentRound.Class.Tournament.Riders.Add(rider);
                }
                rider.RideId = e.Rider.RideId;
                rider.Lastname = e.Rider.Lastname;                
                rider.Firstname = e.Rider.Firstname;
                rider.Nation = e.Rider.Nation;
                rider.License = e.Rider.License;
                //horse
                Competition.Horse horse = currentRound.Class.Tournament.Horses.FirstOrDefault(a => a.RideId == e.Horse.RideId);
                if (horse == null)
                {
                    horse = new Competition.Horse();
                    currentRound.Class.Tournament.Horses.Add(horse);
                }
                horse.RideId = e.Horse.RideId;
                horse.HeadNr = e.Horse.HeadNr;
                horse.Name = e.Horse.Name;
                horse.Owner = e.Horse.Owner;
                horse.Descendant = e.Horse.Descendant;
                //roundcompetitor
                Competition.RoundCompetitor startNumber = currentRound.OriginalStartlist.FirstOrDefault(a => a.RideId == e.RideId);
                bool isNew = false;
                if (startNumber == null)
                {
                    isNew = true;
                    startNumber = new Competition.RoundCompetitor();
                    startNumber.Round = currentRound;
                }
                startNumber.StartPosition = e.StartPosition;
                startNumber.Bib = e.Bib;
                startNumber.RideId = e.RideId;
                startNumber.Team = e.Team;
                startNumber.Group = e.Group;
                startNumber.Horse = horse;
                startNumber.Rider = rider;

                if (isNew)
                    currentRound.OriginalStartlist.Add(startNumber);
            }

            // ToList takes a snapshot first, because removing items while enumerating the live
            // collection would throw; competitors whose RideId is missing from the entries are
            // removed.
            foreach (var previousStarter in currentRound.OriginalStartlist.Where(a => !rideEntries.Exists(b => b.RideId == a.RideId)).ToList())
            {
                currentRound.OriginalStartlist.Remove(previousStarter);
            }
            currentRound.UpdateStartlist();

            // Raised after UpdateStartlist so bindings read the updated start list.
            currentRound.OnPropertyChanged("Startlist");
        }
    }
}
