/*
 * Base for the application's EF6 contexts, which all share one static connection, one settings
 * object and one current-context slot. LoadOrCreate closes any previous connection and opens one
 * for the configured file type. It then builds the context, copies an outdated database file aside
 * before EF upgrades it, and seeds the data. Next it loads every DbSet into memory and runs the
 * subclass's Initialize. A main load is reported through IsLoading and the static LoadingChanged
 * event. SaveChanges writes only when the change tracker has changes, and it logs and rethrows any
 * failure.
 */
using evdaro.Assorted;
using evdaro.Competition;
using evdaro.Logging;
using evdaro.Wpf;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Data.Entity.Core.EntityClient;
using System.Data.Entity.Validation;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace evdaro.Application.Entity
{
    [DbConfigurationType(typeof(DatabaseConfiguration))]
    public abstract class DatabaseContext : DbContext, INotifyPropertyChanged
    {
        /// <summary>
        /// DatabaseConfiguration's constructor reads this, so replacing it or its ConnectionType
        /// only takes effect before EF first builds its configuration.
        /// </summary>
        private static DatabaseSettings settings = new DatabaseSettings();
        public static DatabaseSettings Settings { get => settings; set => settings = value; }

        /// <summary>
        /// Passed to Events.OnEvent each time LoadOrCreate raises LoadingChanged.
        /// </summary>
        public static SynchronizeInvokeWrapper dispatcher;

        public abstract void Initialize();
        public abstract void Seed();

        /// <summary>
        /// SaveChanges sets this back to false at its start, even when there is nothing to write.
        /// </summary>
        public bool NeedsSaving { get; set; }

        /// <summary>
        /// Every context is built on the static CurrentConnection, so LoadOrCreate has to set it
        /// first; false means the context does not dispose that shared connection.
        /// </summary>
        public DatabaseContext() : base(CurrentConnection, false) { }

        public static string CurrentConnectionString { get; set; }
        public static System.Data.Common.DbConnection CurrentConnection { get; set; }
        public static DatabaseContext CurrentDatabaseContext { get; set; }

        public string Filename { get; private set; }
        public string ConnectionString { get; private set; }

        public enum DatabaseConnectionTypes
        {
            LocalDb,
            SqlCeLocalFile,
            SqlServer,
            PostgreSql,
            SQLiteLocalFile
        }

        /// <summary>
        /// With isMain true, this sets the loading flag, raises the events and replaces
        /// CurrentDatabaseContext; initialize decides whether Initialize runs. For databaseName
        /// C:\data\race.sqlite the connection string becomes Data Source='C:\data\race.sqlite';.
        /// </summary>
        public static T LoadOrCreate<T>(string databaseName, bool isMain = true, string cacheDirectory = null, bool initialize = true) where T : DatabaseContext, new()
        {
            if (isMain)
            {
                IsLoading = true;
                Events.OnEvent(LoadingChanged, null, new DatabaseContextLoadingChanged { Filename = databaseName, LoadingState = DatabaseContextLoadingChanged.LoadingStates.Loading }, dispatcher);
            }

            // Only one connection is kept, so contexts created earlier still hold the connection
            // that is closed here.
            if (CurrentConnection != null)
            {
                CurrentConnection.Close();
                CurrentConnection = null;
            }

            switch (Settings.ConnectionType)
            {
                case DatabaseConnectionTypes.SqlCeLocalFile:
                    CurrentConnectionString = "Data Source='" + databaseName + "';";
                    CurrentConnection = new System.Data.SqlServerCe.SqlCeConnection(CurrentConnectionString);
                    break;
                case DatabaseConnectionTypes.SQLiteLocalFile:
                    CurrentConnectionString = "Data Source='" + databaseName + "';";
                    CurrentConnection = new System.Data.SQLite.SQLiteConnection(CurrentConnectionString);
                    break;
                default:
                    throw new NotSupportedException();
            }

            Stopwatch.Start("a");
            Stopwatch.Start("");
            var cxt = new T();
            cxt.Filename = databaseName;
            // Existence is checked before Initialize so an outdated file can be copied while it is
            // still unchanged; with false, a database that has no model metadata does not throw
            // here.
            if (cxt.Database.Exists() && !cxt.Database.CompatibleWithModel(false))
            {
                try
                {
                    // For C:\data\race.sqlite the copy is named "<yyyy-MM-dd HH-mm-ss> race -
                    // before Upgrade.sqlite" in the same folder.
                    var newPath = Path.Combine(Path.GetDirectoryName(databaseName), DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss") + " " + Path.GetFileNameWithoutExtension(databaseName) + " - before Upgrade" + Path.GetExtension(databaseName));
                    // Copy failures, such as a name clash or a locked file, are swallowed and the
                    // upgrade goes ahead without a copy.
                    File.Copy(databaseName, newPath);
                }
                catch (Exception)
                { }
                Logging.Logging.DefaultLogging.Log(LogTypes.Warning, "Database will be upgraded as it contains an old version... " + databaseName);
            }
            Stopwatch.Start("");
            // force true runs the initializer even if EF has already initialized this context type
            // in the current app domain.
            cxt.Database.Initialize(true);

            // CurrentDatabaseContext already points to the new context while Seed, LoadSets and
            // Initialize run.
            if (isMain)
                CurrentDatabaseContext = cxt;
            // Opening the connection explicitly lets Seed, LoadSets and Initialize share one open
            // connection, instead of EF opening and closing it for each query.
            cxt.Database.Connection.Open();

            cxt.Seed();


            Stopwatch.Start("");
            cxt.LoadSets();
            Stopwatch.Start("");
            if (initialize)
                cxt.Initialize();
            // Reached only when every step succeeds; an exception leaves the connection open and
            // IsLoading true.
            cxt.Database.Connection.Close();
            if (isMain)
            {
                IsLoading = false;
                Events.OnEvent(LoadingChanged, cxt, new DatabaseContextLoadingChanged { Filename = databaseName, Context = cxt, LoadingState = DatabaseContextLoadingChanged.LoadingStates.Loaded }, dispatcher);
            }
            Console.WriteLine(Stopwatch.GetFinishTime("%1", "a"));
            return cxt;
        }

        /// <summary>
        /// True from the start of a main load until its Loaded event; non-main loads leave it
        /// unchanged.
        /// </summary>
        public static bool IsLoading = false;

        /// <summary>
        /// Mapping Time as a complex type stores its fields as columns of each owning entity's
        /// table instead of in a table of its own.
        /// </summary>
        protected override void OnModelCreating(System.Data.Entity.DbModelBuilder modelBuilder)
        {
            modelBuilder.ComplexType<Competition.Time>();
            base.OnModelCreating(modelBuilder);
        }

        /// <summary>
        /// Returns EF's count of written rows, or 0 without touching the database when the tracker
        /// reports no changes.
        /// </summary>
        public override int SaveChanges()
        {
            try
            {
                NeedsSaving = false;
                Stopwatch.Start("");
                if (ChangeTracker.HasChanges())
                {
                    int count = base.SaveChanges();
                    return count;
                }
            }
            catch (DbEntityValidationException e)
            {
                var error = e.EntityValidationErrors.FirstOrDefault();
                if (error != null)
                {
                    var errorMessage = error.ValidationErrors.FirstOrDefault();
                }
                // Both catch blocks log, break into an attached debugger, print the message and
                // rethrow, so callers still get the original exception.
                Logging.Logging.DefaultLogging.Log("Entity Validation Exception on saving changes: " + e.Message, e);
                if (System.Diagnostics.Debugger.IsAttached)
                    System.Diagnostics.Debugger.Break();
                Console.WriteLine(e.Message);
                throw;
            }
            catch (Exception e)
            {
                Logging.Logging.DefaultLogging.Log("Exception on saving changes: " + e.Message, e);
                if (System.Diagnostics.Debugger.IsAttached)
                    System.Diagnostics.Debugger.Break();
                Console.WriteLine(e.Message);
                throw;
            }
            return 0;
        }

        /// <summary>
        /// The finally block turns change detection back on and restores the arrow cursor even when
        /// action throws. It always sets detection to true, so a nested call re-enables it as soon
        /// as the inner call ends.
        /// </summary>
        public void ExecuteWithoutChangeDetection(System.Action action)
        {
            this.Configuration.AutoDetectChangesEnabled = false;
            // The cursor changes only when a WPF application with a main window exists, so the
            // method also runs without a UI.
            if (System.Windows.Application.Current != null && System.Windows.Application.Current.MainWindow != null)
                System.Windows.Application.Current.MainWindow.Cursor = System.Windows.Input.Cursors.Wait;
            try
            {
                action.Invoke();
            }
            catch (Exception)
            {
                if (System.Diagnostics.Debugger.IsAttached)
                    System.Diagnostics.Debugger.Break();
                throw;
            }
            finally
            {
                this.Configuration.AutoDetectChangesEnabled = true;
                if (System.Windows.Application.Current != null && System.Windows.Application.Current.MainWindow != null)
                    System.Windows.Application.Current.MainWindow.Cursor = System.Windows.Input.Cursors.Arrow;
            }
        }

        public static event EventHandler<DatabaseContextLoadingChanged> LoadingChanged;

        /// <summary>
        /// Loads all properties from this database context, that are DbSets
        /// </summary>
        public void LoadSets()
        {
            var objectSets = new List<System.Linq.IQueryable>();

            // Every public property whose type implements IDbSet<> is collected, for example
            // DbSet<X> through IDbSet<X>. A property declared as IDbSet<X> itself does not match,
            // because GetInterfaces on an interface type does not return that interface.
            foreach (var pInfo in GetType().GetProperties())
            {
                var rawType = pInfo.PropertyType;
                Type rawObject = null;
                foreach (var ifaceType in rawType.GetInterfaces())
                {
                    if (ifaceType.IsGenericType && ifaceType.GetGenericTypeDefinition() == typeof(IDbSet<>))
                    {
                        rawObject = ifaceType.GetGenericArguments()[0];
                    }
                }
                if (rawObject != null)
                {
                    objectSets.Add(pInfo.GetValue(this) as System.Linq.IQueryable);
                }
            }

            foreach (var objectSet in objectSets)
            {
                // Each set's query runs here, and its entities end up in the context's tracker and
                // Local collections.
                objectSet.Load();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName supplies the calling property's name when no argument is given.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Server types always count as existing; the file types check the path on disk.
        /// </summary>
        public static bool DatabaseExistsOrIsServer(string filenameOrSchema)
        {
            return (Settings.ConnectionType == DatabaseConnectionTypes.SqlCeLocalFile || Settings.ConnectionType == DatabaseConnectionTypes.SQLiteLocalFile) ? File.Exists(filenameOrSchema) : true;
        }

        /// <summary>
        /// Only the two file types have an extension; any other type throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static string GetDatabaseFileExtension()
        {
            switch (Settings.ConnectionType)
            {
                case DatabaseConnectionTypes.SqlCeLocalFile:
                    return ".sdf";
                case DatabaseConnectionTypes.SQLiteLocalFile:
                    return ".sqlite";
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
