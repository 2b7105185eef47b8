/*
 * Checks DatabaseContext.LoadOrCreate against SQLite files: creating, seeding and reporting a new
 * database, reading saved rows back, and upgrading a file written by an older model. TestContext
 * is the current model and OldContext the older one, which lacks Rider.Nation, Rider.Points and
 * Horses. Both register MigrateDatabaseToLatestVersion and share one ContextKey, so they read and
 * write one migration history. The static DatabaseContext settings and connection are set in the
 * constructor and released in Dispose, because every test shares them.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Data.Entity.Migrations;
using System.Data.SQLite;
using System.Data.SQLite.EF6.Migrations;
using System.IO;
using System.Linq;
using evdaro.Application.Entity;
using evdaro.Competition;
using Xunit;

namespace evdaro.Tests.Entity
{
    public class Tournament
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class Rider
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Nation { get; set; }
        public int Points { get; set; }
        public Time Best { get; set; } = new Time();
        public DateTime Registered { get; set; }
        public int TournamentId { get; set; }
        public virtual Tournament Tournament { get; set; }
    }

    public class Horse
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public decimal Prize { get; set; }
    }

    /// <summary>Like the model's configuration: automatic migrations through the SQLite generator.</summary>
    public class TestConfiguration<T> : DbMigrationsConfiguration<T> where T : DbContext
    {
        public TestConfiguration()
        {
            // Automatic migrations, with data loss allowed, let OldContext reopen a newer file and
            // drop the Horses table, as the last test expects.
            AutomaticMigrationsEnabled = true;
            AutomaticMigrationDataLossAllowed = true;
            // Both schemas write as TestContext, as one program version after another would.
            ContextKey = typeof(TestContext).FullName;
            // Registers the SQLite SQL generator for the "System.Data.SQLite" provider; without
            // it, EF has no way to turn migrations into SQL for this provider.
            SetSqlGenerator("System.Data.SQLite", new SQLiteMigrationSqlGenerator());
        }
    }

    /// <summary>The current schema; OldContext below is the one before Rider.Nation, Points and Horses.</summary>
    public class TestContext : DatabaseContext
    {
        static TestContext()
        {
            // A static constructor runs once, before the first TestContext is used, so every open
            // migrates the file to this model's latest version.
            Database.SetInitializer(new MigrateDatabaseToLatestVersion<TestContext, TestConfiguration<TestContext>>());
        }

        public DbSet<Tournament> Tournaments { get; set; }
        public DbSet<Rider> Riders { get; set; }
        public DbSet<Horse> Horses { get; set; }
        /// <summary>
        /// NotMapped keeps the flag out of the schema; it only records that LoadOrCreate called
        /// Initialize.
        /// </summary>
        [NotMapped] public bool Initialized { get; private set; }

        public override void Initialize() => Initialized = true;

        public override void Seed()
        {
            // Seeds only an empty table, so reopening a file never adds a second tournament; the
            // tests assert Single after reloading.
            if (Tournaments.Count() == 0)
            {
                Tournaments.Add(new Tournament { Name = "Seeded" });
                SaveChanges();
            }
        }
    }

    public class OldContext : DatabaseContext
    {
        static OldContext()
        {
            Database.SetInitializer(new MigrateDatabaseToLatestVersion<OldContext, TestConfiguration<OldContext>>());
        }

        public DbSet<Tournament> Tournaments { get; set; }
        public DbSet<Rider> Riders { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Ignoring both properties removes their columns from this model, and with no Horses
            // set, no Horses table exists at this schema.
            modelBuilder.Entity<Rider>().Ignore(r => r.Nation).Ignore(r => r.Points);
            base.OnModelCreating(modelBuilder);
        }

        public override void Initialize() { }

        public override void Seed()
        {
            if (Tournaments.Count() == 0)
            {
                Tournaments.Add(new Tournament { Name = "Old" });
                SaveChanges();
            }
        }
    }

    public class DatabaseContextTests : IDisposable
    {
        /// <summary>
        /// xUnit creates an instance for each test, so each test gets its own new folder and the
        /// files do not collide.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "evdaro-entity-" + Guid.NewGuid().ToString("N"));

        public DatabaseContextTests()
        {
            // What the program sets before its first database.
            DatabaseContext.Settings = new DatabaseSettings { ConnectionType = DatabaseContext.DatabaseConnectionTypes.SQLiteLocalFile };
            // Logging.DefaultLogging is set before any context is loaded.
            Logging.Logging.DefaultLogging = new Logging.Logging(null, null, "Test", false);
            Directory.CreateDirectory(folder);
            // On Mono this lets the evdaro assembly's types load despite their WPF references; on
            // other runtimes Register returns at once.
            WpfNamesOnMono.Register(typeof(DatabaseContext).Assembly);
        }

        public void Dispose()
        {
            // Closing the shared connection and clearing SQLite's pools releases the file handles;
            // otherwise the folder could not be deleted. A leftover IOException is ignored.
            DatabaseContext.CurrentConnection?.Close();
            DatabaseContext.CurrentConnection = null;
            SQLiteConnection.ClearAllPools();
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }

        [Fact]
        public void CreatesSeedsAndReportsANewFileThenReadsBackWhatWasAdded()
        {
            string file = Path.Combine(folder, "show.sqlite");
            DatabaseContextLoadingChanged loaded = null;
            // Keeps only the Loaded event, the one that carries the context and file name checked
            // below.
            EventHandler<DatabaseContextLoadingChanged> handler = (s, e) =>
            {
                if (e.LoadingState == DatabaseContextLoadingChanged.LoadingStates.Loaded)
                    loaded = e;
            };
            DatabaseContext.LoadingChanged += handler;
            TestContext db;
            try
            {
                db = DatabaseContext.LoadOrCreate<TestContext>(file);
            }
            finally
            {
                // Unsubscribes even if loading throws, so the static event does not keep this
                // handler for later tests.
                DatabaseContext.LoadingChanged -= handler;
            }

            Assert.True(File.Exists(file));
            Assert.Same(db, loaded.Context);
            Assert.Equal(file, loaded.Filename);
            Assert.Same(db, DatabaseContext.CurrentDatabaseContext);
            Assert.False(DatabaseContext.IsLoading);
            Assert.True(db.Initialized);
            var tournament = Assert.Single(db.Tournaments.Local);
            Assert.Equal("Seeded", tournament.Name);

            var registered = new DateTime(2024, 5, 1, 14, 30, 15);
            db.Riders.Add(new Rider { Name = "O'Brien", Nation = "IRL", Best = new Time(653700), Registered = registered, Tournament = tournament });
            db.Horses.Add(new Horse { Name = "Cassini", Prize = 1250.5m });
            // Two rows are written, the rider and the horse; the tournament already exists.
            Assert.Equal(2, db.SaveChanges());

            // A second LoadOrCreate on the same file returns a new context whose Local collections
            // hold the stored rows.
            var again = DatabaseContext.LoadOrCreate<TestContext>(file);
            Assert.NotSame(db, again);
            Assert.Single(again.Tournaments.Local);
            var rider = Assert.Single(again.Riders.Local);
            Assert.Equal("O'Brien", rider.Name);
            Assert.Equal("IRL", rider.Nation);
            Assert.Equal(653700, rider.Best.Value);
            Assert.Equal(registered, rider.Registered);
            // The rider's Tournament resolves to the very instance loaded into Tournaments.Local.
            Assert.Same(again.Tournaments.Local.Single(), rider.Tournament);
            var horse = Assert.Single(again.Horses.Local);
            Assert.Equal(1250.5m, horse.Prize);
            // Same schema: no backup.
            Assert.Single(Directory.GetFiles(folder));
        }

        [Fact]
        public void AFileOfAnOlderSchemaIsBackedUpThenMigrated()
        {
            string file = Path.Combine(folder, "old show.sqlite");
            // Creates the file at the older schema, seeded with the "Old" tournament.
            var old = DatabaseContext.LoadOrCreate<OldContext>(file);
            old.Riders.Add(new Rider { Name = "Early", Tournament = old.Tournaments.Local.Single() });
            Assert.Equal(1, old.SaveChanges());
            // Disposed before the newer model opens the same file.
            old.Dispose();

            // Opening with the newer model copies the file aside before migrating it.
            var db = DatabaseContext.LoadOrCreate<TestContext>(file);

            // The backup's name ends in " old show - before Upgrade.sqlite"; it still lacks the
            // Horses table, while the migrated file has it.
            string backup = Assert.Single(Directory.GetFiles(folder, "* old show - before Upgrade.sqlite"));
            Assert.Equal(0, CountTables(backup, "Horses"));
            Assert.Equal(1, CountTables(file, "Horses"));

            var rider = Assert.Single(db.Riders.Local);
            Assert.Equal("Early", rider.Name);
            // Columns added by the migration come back as null and 0 for the existing rider.
            Assert.Null(rider.Nation);
            Assert.Equal(0, rider.Points);
            Assert.Equal("Old", Assert.Single(db.Tournaments.Local).Name);
            rider.Nation = "GER";
            db.Horses.Add(new Horse { Name = "New" });
            Assert.Equal(2, db.SaveChanges());

            var again = DatabaseContext.LoadOrCreate<TestContext>(file);
            Assert.Equal("GER", again.Riders.Local.Single().Nation);
            Assert.Equal("New", again.Horses.Local.Single().Name);
            // Reopening at the same schema makes no second backup.
            Assert.Single(Directory.GetFiles(folder, "*Upgrade*"));

            // The older program drops what it does not know.
            var older = DatabaseContext.LoadOrCreate<OldContext>(file);
            Assert.Equal("Early", older.Riders.Local.Single().Name);
            // Reopening with the older model drops the Horses table that model does not know.
            Assert.Equal(0, CountTables(file, "Horses"));
        }

        /// <summary>
        /// Opens its own connection to the file and returns 1 if a table of that name exists in
        /// sqlite_master, otherwise 0.
        /// </summary>
        private static long CountTables(string file, string table)
        {
            using (var connection = new SQLiteConnection(new SQLiteConnectionStringBuilder { DataSource = file }.ConnectionString))
            using (var command = new SQLiteCommand("SELECT count(*) FROM sqlite_master WHERE type = 'table' AND name = @name", connection))
            {
                connection.Open();
                command.Parameters.AddWithValue("@name", table);
                return (long)command.ExecuteScalar();
            }
        }
    }
}
