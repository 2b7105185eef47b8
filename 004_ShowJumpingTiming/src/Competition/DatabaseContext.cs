/*
 * Entity Framework context for tournament data, migrated to the latest schema through
 * DatabaseConfiguration on first use. Initialize loads the single tournament, orders its classes
 * by competition and department number, initializes each class and fills in default label
 * settings. The two events tell other code about new timestamps and changed result lists.
 */
using System;
using System.Collections.ObjectModel;
using System.Data.Entity;
using System.Linq;
using evdaro.Application.Entity;

namespace ShowJumping.Timing.Competition
{
    public class DatabaseContext : evdaro.Application.Entity.DatabaseContext
    {
        static DatabaseContext()
        {
            // Runs once, before the first instance is built, so every context of this type uses
            // the migrate-to-latest initializer.
            Database.SetInitializer(new MigrateDatabaseToLatestVersion<DatabaseContext, DatabaseConfiguration>());
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // ClassSettings is mapped as a complex type, so its values are stored as columns of
            // the owning table rather than as an entity of their own.
            modelBuilder.ComplexType<ClassSettings>();
            base.OnModelCreating(modelBuilder);
        }
        
        public DbSet<Rider> Riders { get; set; }
        public DbSet<Horse> Horses { get; set; }
        public DbSet<RoundCompetitor> RoundCompetiors { get; set; }
        public DbSet<Tournament> Tournaments { get; set; }
        public DbSet<Class> Classes { get; set; }
        public DbSet<Round> Rounds { get; set; }
        public DbSet<RoundSettings> RoundSettings { get; set; }
        public DbSet<Timestamp> Timestamps { get; set; }
        public DbSet<PauseResumeTime> PauseResumeTimes { get; set; }
        public DbSet<Obstacle> CompetitorObstacles { get; set; }
        public DbSet<RoundObstacle> RoundObstacles { get; set; }

        public Tournament SelectedTournament
        {
            get
            {
                // First() throws when no tournament exists, so one must have been seeded before
                // this is read.
                return Tournaments.First();
            }
        }

        public override void Initialize()
        {
            // The count query makes Entity Framework run the database initializer, and with it any
            // pending migration, before the tournament is used.
            Tournaments.Count();

            var list = SelectedTournament.Classes.ToList();
            list.Sort((x, y) => {

                int result = 0;

                // Ordering example, written as competition/department: classes 5/2, 3/1 and 3/2
                // end up as 3/1, 3/2, 5/2.
                result = x.CompetitionNr - y.CompetitionNr;
                if (result != 0)
                {
                    return result;
                }

                result = x.DepartementNr - y.DepartementNr;
                if (result != 0)
                {
                    return result;
                }


                return 0;
            });
            // Assigning a new collection raises Tournament's Classes change notification, so bound
            // views see the sorted order.
            SelectedTournament.Classes = new ObservableCollection<Class>(list);

            foreach (Class klasse in SelectedTournament.Classes)
            {
                klasse.Initialize();
            }

            // A left margin of zero is taken as missing label settings, which are replaced with
            // fresh defaults.
            if (SelectedTournament.Settings.ListLabel.MarginLeft == 0)
            {
                SelectedTournament.Settings.ListLabel = new Reports.ListLabelSettings();
            }
        }

        public event EventHandler<ResultlistChangedEventArgs> ResultlistChanged;
        public void OnResultlistChanged(Round round)
        {
            evdaro.Assorted.Events.OnEvent(this.ResultlistChanged, this, new ResultlistChangedEventArgs()
            {
                Round = round
            });
        }

        public event EventHandler<TimestampReceivedEventArgs> TimestampReceived;
        public void OnTimestampAdded(Timestamp timestamp)
        {
            evdaro.Assorted.Events.OnEvent(this.TimestampReceived, this, new TimestampReceivedEventArgs()
            {
                Timestamp = timestamp
            });
        }


        public override void Seed()
        {
         
            if (Tournaments.Count() == 0)
            {
                Tournament tournament = new Tournament();
                Tournaments.Add(tournament);
                SaveChanges();
            }
        }
    }
}
