/*
 * Round-trips exchange data through files in a new temporary folder, which each test deletes with
 * its contents. The first test uses a sample competition built from the Oeps Punktespringprüfung
 * template. The second uses an event holding that sample and the Fei Nations Cup. Each object is
 * serialized, read back as XML, checked on a few values, and written again. Both written files
 * must match text for text.
 */
using evdaro.Competition;
using evdaro.Serialization;
using ShowJumping.Timing.Exchange;
using ShowJumping.Timing.RuleTemplates;
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace ShowJumping.Exchange.Tests
{
    public class ExchangeFileTests : IDisposable
    {
        /// <summary>
        /// A GUID in the name keeps the folders of separate test instances apart.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "x007-" + Guid.NewGuid().ToString("N"));

        public ExchangeFileTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private static Timing.Exchange.Competition Sample()
        {
            // The read-back checks expect this template to give two rounds, with three first-round
            // obstacles and a jump-off as the second round.
            var competition = new Timing.RuleTemplates.Oeps.Punktespringprüfung(1, 3).ToCompetition();
            competition.RideId = 42;
            competition.CompetitionNr = 12;
            competition.Rounds[0].Settings.TimeAllowed = new Time(720000);
            competition.Entries.Add(new Entry
            {
                RideId = 7, Bib = 101, StartPosition = 1, Team = "AUT",
                Horse = new Horse { RideId = 3, Name = "Cornet", HeadNr = "H1" },
                Rider = new Rider { RideId = 4, Firstname = "Anna", Lastname = "Berg", Nation = "AUT" }
            });
            return competition;
        }

        [Fact]
        public void CompetitionFileReadsBackEqual()
        {
            var file = SerializationHelper.SerializeToFile(Sample(), folder);
            // The file name comes from RideId: 42 gives "Competition Id 42.rideCompetition".
            Assert.Equal(Path.Combine(folder, "Competition Id 42.rideCompetition"), file);

            var read = XmlSerialization.FromXml<Timing.Exchange.Competition>(file);
            Assert.Equal(3, read.Rounds[0].Settings.Obstacles.Count);
            Assert.Equal(720000, read.Rounds[0].Settings.TimeAllowed.Value);
            Assert.Equal("Cornet", read.Entries.Single().Horse.Name);
            Assert.True(read.Rounds[1].Settings.IsJumpOff);

            var again = Path.Combine(folder, "again");
            Directory.CreateDirectory(again);
            // The second write goes to a subfolder because the same data gives the same file name.
            Assert.Equal(File.ReadAllText(file), File.ReadAllText(SerializationHelper.SerializeToFile(read, again)));
        }

        [Fact]
        public void EventFileReadsBackEqual()
        {
            var ev = new Event();
            ev.Competitions.Add(Sample());
            ev.Competitions.Add(RuleTemplateHelper.GetRuleTemplates("Fei").First(t => t.Name == "Nations Cup").ToCompetition());
            var file = SerializationHelper.SerializeToFile(ev, folder);
            Assert.Equal("AllCompetitions.rideEvent", Path.GetFileName(file));

            var read = XmlSerialization.FromXml<Event>(file);
            // The sample has two rounds and the Nations Cup has three.
            Assert.Equal(new[] { 2, 3 }, read.Competitions.Select(c => c.Rounds.Count));
            Assert.Equal(Timing.Competition.ClassTypes.Team, read.Competitions[1].Settings.Type);

            var again = Path.Combine(folder, "again");
            Directory.CreateDirectory(again);
            Assert.Equal(File.ReadAllText(file), File.ReadAllText(SerializationHelper.SerializeToFile(read, again)));
        }
    }
}
