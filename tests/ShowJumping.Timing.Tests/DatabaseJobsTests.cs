/*
 * Runs start-list jobs through the program's own database context on a throwaway SQLite file. Open
 * prepares the context. Each test then builds a class with Model's helpers, enters and rides
 * competitors, and checks the start list or result list that the class derives. The first test
 * also disposes the context and reopens the same file, to confirm that the second round's start
 * list and the first round's entries were stored.
 */
using System.IO;
using System.Linq;
using evdaro.Tests.Entity;
using ShowJumping.Timing.Competition;
using Xunit;
using static ShowJumping.Timing.Tests.Model;
using Entity = evdaro.Application.Entity;

namespace ShowJumping.Timing.Tests
{
    /// <summary>Start-list jobs through the program's database context on a temporary SQLite file.</summary>
    [Collection("Database file")]   // one database context at a time (EF's start is not parallel)
    public class DatabaseJobsTests
    {
        internal static DatabaseContext Open(string file)
        {
            // Each model assembly is passed to WpfNamesOnMono.Register before any context is
            // loaded, so the entity types resolve on this platform.
            foreach (var assembly in new[] { typeof(Entity.DatabaseContext).Assembly, typeof(RoundSettings).Assembly, typeof(Round).Assembly })
                WpfNamesOnMono.Register(assembly);
            // The connection type is a static setting that LoadOrCreate reads, so it has to be set
            // before the call.
            Entity.DatabaseContext.Settings.ConnectionType = Entity.DatabaseContext.DatabaseConnectionTypes.SQLiteLocalFile;
            return Entity.DatabaseContext.LoadOrCreate<DatabaseContext>(file);
        }

        /// <summary>
        /// A random name in the temp folder gives each test its own database file.
        /// </summary>
        static string TempFile() => Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".sqlite");

        [Fact]
        public void NextRoundsStartlistFromTheQualified()
        {
            var file = TempFile();
            var db = Open(file);
            var klasse = NewClass(db.SelectedTournament, ClassTypes.Standard, Tables.TableA, Tables.TableA);
            klasse.Rounds[0].Settings.Tiebreaking = Tiebreakings.AgainstTheClock;
            var next = klasse.Rounds[1].Settings;
            next.AdvancementFromPreviousRound = Advancements.TopX;
            next.AdvancementCount = 2;
            next.StartingOrder = StartingOrders.Result;
            var c = Enumerable.Range(11, 3).Select(bib => Enter(klasse.Rounds[0], bib)).ToArray();
            // Initialize runs after all entries are added, so the first round's start list covers
            // bibs 11 to 13.
            klasse.Initialize();
            // Saving before the rides means the reopened file already holds the class and its
            // entries; the assertion checks that rows were actually written.
            Assert.True(db.SaveChanges() > 0);
            // Bib 11 rides clear in 65 s, bib 12 in 60 s with 4 faults, and bib 13 clear in 62 s.
            // With TopX at 2 the two clear rides qualify, and the result order lets the faster one
            // (62 s) start last.
            Ride(c[0], 65); Ride(c[1], 60, 4); Ride(c[2], 62);

            klasse.Rounds[1].CreateStartlist(true);
            var startlist = klasse.Rounds[1].Startlist;
            Assert.Equal(new[] { "Horse11", "Horse13" }, startlist.Select(s => s.Horse.Name));   // best starts last
            Assert.Equal(new[] { 1, 2 }, startlist.Select(s => s.Bib));                          // bibs reassigned
            Assert.Same(c[0], startlist[0].PreviousRoundCompetitor);

            // Disposing releases the file before it is opened a second time.
            db.Dispose();
            var reopened = Open(file);
            // Sorting by Position makes index 0 the first round and index 1 the second, whatever
            // order the rows load in.
            var rounds = reopened.SelectedTournament.Classes.Single().Rounds.OrderBy(r => r.Position).ToList();
            Assert.Equal(2, rounds[1].Startlist.Count);
            Assert.Equal(3, rounds[0].Startlist.Count);
            reopened.Dispose();
        }

        [Fact]
        public void RelayEntriesJoinTheirMembers()
        {
            var db = Open(TempFile());
            var klasse = NewClass(db.SelectedTournament, ClassTypes.Stafette, Tables.TableA);
            var round = klasse.Rounds[0];
            round.Settings.Tiebreaking = Tiebreakings.AgainstTheClock;
            // Bibs 1 and 2 ride for Red, and bibs 3 and 4 ride for Blue.
            foreach (var bib in Enumerable.Range(1, 4))
                Enter(round, bib, bib <= 2 ? "Red" : "Blue");
            klasse.Initialize();
            // The assertions expect Initialize to fold the four single entries into one relay
            // entry per team, in the order the teams first appear.
            var relays = round.Startlist.ToList();
            Assert.Equal(new[] { "Red", "Blue" }, relays.Select(r => r.Team));
            Assert.All(relays, r => Assert.Equal(RoundCompetitorTypes.Stafette, r.Type));
            Assert.Equal(new[] { 1, 2 }, relays[0].Members.Select(m => m.Bib));
            Ride(relays[0], 70, 4);
            Ride(relays[1], 72);
            // Red's 4 faults put it behind Blue's clear 72 s, even though its 70 s is the faster
            // time.
            Assert.Equal(new[] { "Blue", "Red" }, round.Resultlist.Select(r => r.Team));
            db.Dispose();
        }
    }
}
