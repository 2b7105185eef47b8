/*
 * Entity Framework context for the timing data. It exposes the entity sets, migrates the schema
 * automatically, and after loading prepares the first tournament by sorting its classes and
 * initialising each one. Both Seed and the migration configuration add an empty tournament when
 * none exists, and SelectedTournament relies on that. The context also raises events for changed
 * result lists and received timestamps.
 */
using System;
using System.Collections.ObjectModel;
using System.Data.Entity;
using System.Data.Entity.Migrations;
using System.Linq;
using evdaro.Application.Entity;
using evdaro.Competition;
using ShowJumping.Timing.Reports;
using evdaro.Assorted;
using Class = ShowJumping.Timing.Competition.Class;

namespace ShowJumping.Timing.Competition
{
	public class DatabaseContext : evdaro.Application.Entity.DatabaseContext
	{
		/// <summary>
		/// The static constructor runs once before the first use, so every instance migrates the
		/// database to the latest version through DatabaseConfiguration instead of using the
		/// default initializer.
		/// </summary>
		static DatabaseContext()
		{
			// force the db initializer to my migrate-db context at all
			Database.SetInitializer(new MigrateDatabaseToLatestVersion<DatabaseContext, DatabaseConfiguration>());
		}

		protected override void OnModelCreating(DbModelBuilder modelBuilder)
		{
			// ClassSettings is mapped as a complex type, so its properties are stored as columns
			// of the owning table rather than in a table of their own.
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
				// First() throws InvalidOperationException when the table is empty, so a
				// tournament must already exist, as Seed ensures. Each access queries the set
				// again.
				return Tournaments.First();
			}
		}

		public override void Initialize()
		{
			int tournamentCount = Tournaments.Count();


			var classes = SelectedTournament.Classes.ToList();
			// Classes are ordered by competition number, then by department number.
			classes.Sort((x, y) =>
			{
				int diff = 0;

				// CompetitionNr... sonst kommt KB gleich am anfang
				diff = x.CompetitionNr - y.CompetitionNr;

				if (diff != 0)
					return diff;

				diff = x.DepartementNr - y.DepartementNr;

				if (diff != 0)
					return diff;

				return 0;
			});

			// Assigning a new collection raises the Classes change notice on the tournament.
			SelectedTournament.Classes = new ObservableCollection<Class>(classes);

			foreach (Class klasse in SelectedTournament.Classes)
			{
				klasse.Initialize();
			}

			// A left margin of zero is taken as unset label settings, and they are replaced with
			// fresh defaults.
			if (SelectedTournament.Settings.ListLabel.MarginLeft == 0)
			{
				SelectedTournament.Settings.ListLabel = new ListLabelSettings();
			}
		}

		public event EventHandler<ResultlistChangedEventArgs> ResultlistChanged;

		public void OnResultlistChanged(Round round)
		{
			Events.OnEvent(ResultlistChanged, this, new ResultlistChangedEventArgs() { Round = round });
		}

		public event EventHandler<TimestampReceivedEventArgs> TimestampReceived;

		public void OnTimestampAdded(Timestamp timestamp)
		{
			Events.OnEvent(TimestampReceived, this, new TimestampReceivedEventArgs() { Timestamp = timestamp });
		}

		public override void Seed()
		{
			// Creates and saves one empty tournament only when the table has none, so repeated
			// calls add no duplicates.
			if (Tournaments.Count() == 0)
			{
				Tournament tournament = new Tournament();
				Tournaments.Add(tournament);
				SaveChanges();
			}
		}

	}

	public class DatabaseEventHandler : EventArgs
	{
		private DatabaseContext database;

		public DatabaseContext Database
		{
			get { return database; }
			set { database = value; }
		}
	}

	public class TimestampReceivedEventArgs : EventArgs
	{
		private Timestamp timestamp;

		public Timestamp Timestamp
		{
			get { return timestamp; }
			set { timestamp = value; }
		}
	}

	public class ResultlistChangedEventArgs : EventArgs
	{
		private Round round;

		public Round Round
		{
			get { return round; }
			set { round = value; }
		}
	}

	/// <summary>
	/// At runtime the connection string can be made provider compatible
	/// </summary>
	internal sealed class DatabaseConfiguration : DbMigrationsConfiguration<DatabaseContext>
	{
		public DatabaseConfiguration()
		{
			// With these settings, automatic migrations may drop columns or tables, along with
			// their data, when the model changes.
			AutomaticMigrationsEnabled = true;
			AutomaticMigrationDataLossAllowed = true;

			// The SQL generator must match the provider of the configured connection type. Any
			// other type throws ArgumentOutOfRangeException when the configuration is built.
			switch (DatabaseContext.Settings.ConnectionType)
			{
				case DatabaseContext.DatabaseConnectionTypes.SqlCeLocalFile:
						SetSqlGenerator("System.Data.SqlServerCe.4.0", new System.Data.Entity.SqlServerCompact.SqlCeMigrationSqlGenerator());
						break;

				case DatabaseContext.DatabaseConnectionTypes.SQLiteLocalFile:
					SetSqlGenerator("System.Data.SQLite", new System.Data.SQLite.EF6.Migrations.SQLiteMigrationSqlGenerator());
					break;

				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Runs the same empty-tournament check as the context's Seed, after migrating.
		/// </summary>
		protected override void Seed(DatabaseContext context)
		{
			// This method will be called after migrating to the latest version.
			if (context.Tournaments.Count() == 0)
			{
				Tournament tournament = new Tournament();
				context.Tournaments.Add(tournament);
			}
		}
	}
}
