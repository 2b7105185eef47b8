/*
 * Base for the program's Entity Framework contexts over a SQLite file, with a static load path
 * that replaces the process-wide current connection and context. LoadOrCreate announces loading,
 * opens a new connection to the file, backs up an outdated database, applies pending migrations,
 * initializes the database, loads every entity set into memory and optionally runs the subclass
 * Initialize, then announces completion. Subclasses supply Initialize and Seed and must accept a
 * SQLiteConnection in their constructor. SaveChanges and ExecuteWithoutChangeDetection wrap Entity
 * Framework calls with logging, debugger breaks and a wait cursor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Migrations;
using System.Data.Entity.Validation;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using evdaro.Assorted;
using evdaro.Competition;
using evdaro.Logging;
using evdaro.Wpf;
using Stopwatch = evdaro.Assorted.Stopwatch;

namespace evdaro.Application.Entity
{
    public abstract class SqliteDatabaseContext : DbContext, INotifyPropertyChanged
    {
        /// <summary>
        /// These three statics describe the most recently loaded database and are replaced by each
        /// LoadOrCreate call.
        /// </summary>
        public static string CurrentConnectionString { get; set; }
        public static DbConnection CurrentConnection { get; set; }
        public static SqliteDatabaseContext CurrentDatabaseContext { get; set; }
        /// <summary>
        /// Passed along every time LoadingChanged is raised.
        /// </summary>
        public static SynchronizeInvokeWrapper dispatcher;

        public static event EventHandler<DatabaseContextLoadingChanged> LoadingChanged;
        /// <summary>
        /// True from the start of LoadOrCreate to its end; if a step throws it stays true and no
        /// Loaded event is raised.
        /// </summary>
        public static bool IsLoading;

        public string Filename { get; private set; }

        public string ConnectionString { get; private set; }

        public static T LoadOrCreate<T>(
            string filename,
            DbMigrationsConfiguration<T> configuration,
            bool initialize)
            where T : SqliteDatabaseContext, new()
        {
            IsLoading = true;

            // Raised with a null sender since no context exists yet; the Loaded event later passes
            // the new context as sender.
            Assorted.Events.OnEvent(
                LoadingChanged,
                null,
                new DatabaseContextLoadingChanged()
                {
                    Filename = filename,
                    LoadingState = DatabaseContextLoadingChanged.LoadingStates.Loading
                },
                dispatcher);

            
            // The old connection is closed here because contexts are built with
            // contextOwnsConnection false and never close it themselves.
            if (CurrentConnection != null)
            {
                CurrentConnection.Close();
                CurrentConnection = null;
            }
            
            CurrentConnectionString = new SQLiteConnectionStringBuilder { DataSource = filename }.ConnectionString;
            CurrentConnection = new SQLiteConnection(CurrentConnectionString);

            Stopwatch.Start("a");

            Stopwatch.Start();
            // Created through the constructor that takes a connection, not the parameterless one
            // the new() constraint guarantees; a subclass without it makes this throw.
            var loadedContext = (T)Activator.CreateInstance(typeof(T), CurrentConnection);

            loadedContext.Filename = filename;

            var t = new DbMigrator(configuration, loadedContext);
            t.GetLocalMigrations();
            t.GetDatabaseMigrations();

            // The backup is made before migrations run, when migrations are pending or the model
            // differs.
            bool hasPendingMigrations = t.GetPendingMigrations().Any();

            // A backup is taken only for an existing file that has pending migrations or no longer
            // matches the model; a new file gets none.
            if (loadedContext.Database.Exists() && (hasPendingMigrations || !loadedContext.Database.CompatibleWithModel(false)))
            {
                try
                {
                    // For a file named data.db the copy goes beside it, named as the current
                    // timestamp, a space, then "data - before Upgrade.db".
                    string backupFilename = Path.Combine(
                        Path.GetDirectoryName(filename),
                        DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss") + " " +
                        Path.GetFileNameWithoutExtension(filename) +
                        " - before Upgrade" + Path.GetExtension(filename));

                    // File.Copy refuses an existing name, as with two upgrades in one second; any
                    // copy error is swallowed and the warning below is still logged.
                    File.Copy(filename, backupFilename);
                }
                catch (Exception)
                {
                }
                Logging.Logging.DefaultLogging.Log(LogTypes.Warning,
                    "Database will be upgraded as it contains an old version... " + filename);
            }

            // Applies every pending migration up to the latest one.
            if (hasPendingMigrations)
               t.Update();

            Stopwatch.Start();
            // With force true the database initializer runs even if it already ran for this
            // context type in the process.
            loadedContext.Database.Initialize(true);

            // Published as current before the sets load, so code run by LoadSets or Initialize can
            // reach it through CurrentDatabaseContext.
            CurrentDatabaseContext = loadedContext;
            // Held open across all set loads and Initialize, then closed once they finish.
            loadedContext.Database.Connection.Open();

            Stopwatch.Start();
            loadedContext.LoadSets();

            Stopwatch.Start();
            // With initialize false the data is loaded but the subclass Initialize is not run.
            if (initialize)
                loadedContext.Initialize();

            loadedContext.Database.Connection.Close();

            IsLoading = false;

            Assorted.Events.OnEvent(
                LoadingChanged,
                loadedContext,
                new DatabaseContextLoadingChanged()
                {
                    Filename = filename,
                    LoadingState = DatabaseContextLoadingChanged.LoadingStates.Loaded
                },
                dispatcher);

            Console.WriteLine(Stopwatch.GetFinishTime("%1", "a"));

            return loadedContext;
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // to be able to use the time type as complex type
            modelBuilder.ComplexType<Time>();

            base.OnModelCreating(modelBuilder);
        }

        /// <summary>
        /// Skips the database when nothing changed. Every exception is logged and rethrown, so 0
        /// means nothing to save.
        /// </summary>
        public override int SaveChanges()
        {
            try
            {
                // HasChanges below runs change detection, so edits made with automatic detection
                // off are still saved.
                Stopwatch.Start();

                if (ChangeTracker.HasChanges())
                    return base.SaveChanges();

                return 0;
            }
            catch (DbEntityValidationException e)
            {
                var firstEntityValidationResult = e.EntityValidationErrors.FirstOrDefault();
                if (firstEntityValidationResult != null)
                {
                    var firstValidationError = firstEntityValidationResult.ValidationErrors.FirstOrDefault();
                }


                Logging.Logging.DefaultLogging.Log("Entity Validation Exception on saving changes: " + e.Message, e);
                // Breaks into an attached debugger before rethrowing so the failing entity can be
                // inspected; without a debugger the error is only logged, printed and rethrown.
                if (Debugger.IsAttached)
                    Debugger.Break();

                Console.WriteLine(e.Message);
                throw;
            }
            catch (Exception e)
            {
                Logging.Logging.DefaultLogging.Log("Exception on saving changes: " + e.Message, e);

                if (Debugger.IsAttached)
                    Debugger.Break();
                Console.WriteLine(e.Message);
                throw;
            }

            return 0;
        }

        /// <summary>
        /// Runs bulk work with automatic change detection off, with a wait cursor when a main
        /// window exists. Exceptions from the action are rethrown. Detection is set back to true,
        /// not to its prior value, so a nested call turns it back on for the rest of the outer
        /// action.
        /// </summary>
        public void ExecuteWithoutChangeDetection(Action action)
        {
            Configuration.AutoDetectChangesEnabled = false;

            if (System.Windows.Application.Current != null && System.Windows.Application.Current.MainWindow != null)
                System.Windows.Application.Current.MainWindow.Cursor = Cursors.Wait;
            try
            {

                action();


            }
            catch (Exception)
            {
                if (Debugger.IsAttached)
                    Debugger.Break();
                throw;
            }
            finally
            {
                Configuration.AutoDetectChangesEnabled = true;


                if (System.Windows.Application.Current != null && System.Windows.Application.Current.MainWindow != null)
                    System.Windows.Application.Current.MainWindow.Cursor = Cursors.Arrow;
            }
        }

        public SqliteDatabaseContext() { }

        /// <summary>
        /// With contextOwnsConnection false, disposing the context leaves the connection alone;
        /// LoadOrCreate closes it on the next load.
        /// </summary>
        public SqliteDatabaseContext(SQLiteConnection connection)
            : base(connection, contextOwnsConnection: false)
        {
        }

        /// <summary>
        /// Finds each public property whose type implements IDbSet&lt;&gt;, which includes
        /// DbSet&lt;T&gt; properties, and loads every row of it into the context's local cache.
        /// </summary>
        public void LoadSets()
        {
            var sets = new List<IQueryable>();

            foreach (var prop in GetType().GetProperties())
            {
                var propT = prop.PropertyType;

                Type setTarget = null;
                foreach (var @interface in propT.GetInterfaces())
                {
                    // Only whether some IDbSet<> interface was found matters; the element type
                    // itself is not used.
                    if (@interface.IsGenericType && @interface.GetGenericTypeDefinition() == typeof(IDbSet<>))
                        setTarget = @interface.GetGenericArguments()[0];
                }
                if (setTarget != null)
                    sets.Add(prop.GetValue(this) as IQueryable);
            }

            // Sets are collected first and loaded afterwards, each Load issuing its own query.
            foreach (var set in sets)
            {
                set.Load();
            }
        }


        /// <summary>
        /// Called by LoadOrCreate only when initialize is true, with the connection open and every
        /// set already loaded.
        /// </summary>
        public abstract void Initialize();
        public abstract void Seed();




        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name when none is passed.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

    }
}
