/*
 * Holds one class of a tournament, meaning its numbering, names, settings and ordered rounds, and
 * rebuilds from those rounds a class-wide individual result list and, for team classes, a team
 * result list. Update runs both rebuilds. They turn each round's entries into ClassCompetitor
 * objects and pass them to sorter classes for order and ranks. ToInfosystem reads the selected
 * round to fill the Web.Exchange view. CreateJumpOff and CreateStructureCopy add rounds or clone
 * the structure without results.
 */
using evdaro.Application;
using evdaro.Competition;
using System.ComponentModel.DataAnnotations.Schema;
using ShowJumping.Exchange.Localization;
using evdaro.Assorted;
using System.Collections.ObjectModel;
using ShowJumping.Web.Exchange;
using System.Collections.Generic;
using System.Linq;
using System;

namespace ShowJumping.Timing.Competition
{
    /// <summary>
    /// Resultlist and TeamResultlist are marked NotMapped, so both lists live only in memory and
    /// are rebuilt by Update.
    /// </summary>
    [Table("Classes")]
    public class Class : BindableBase
    {
        public int Id { get; set; }
        public ClassSettings Settings { get; set; }
        public int RideId { get => _rideId; set { _rideId = value; OnPropertyChanged(); } }
        private int _rideId;
        public int CompetitionNr { get => _competitionNr; set => _competitionNr = value; }
        private int _competitionNr;
        /// <summary>
        /// The text is cached: on first read with nothing stored it becomes CompetitionNr's digits,
        /// while the setter keeps the text as given and parses it into CompetitionNr with
        /// ExcelHelper.GetInt. Only this setter raises a change notification.
        /// </summary>
        public string CompetitionNrString { get { if (_competitionNrString == null) { _competitionNrString = CompetitionNr.ToString(); } return _competitionNrString; } set { _competitionNrString = value; CompetitionNr = ExcelHelper.GetInt(value); OnPropertyChanged(); } }
        private string _competitionNrString;
        public int DepartementNr { get => _departementNr; set => _departementNr = value; }
        private int _departementNr;
        public string DepartementNrString { get { if (_departementNrString == null) { _departementNrString = DepartementNr.ToString(); } return _departementNrString; } set { _departementNrString = value; DepartementNr = ExcelHelper.GetInt(value); OnPropertyChanged(); } }
        private string _departementNrString;
        public string Name { get => _name; set { _name = value; OnPropertyChanged(); } }
        private string _name = "";
        public string Category { get => _category; set { _category = value; OnPropertyChanged(); } }
        private string _category = "";
        public string CompetitionRule { get => _competitionRule; set { _competitionRule = value; OnPropertyChanged(); } }
        private string _competitionRule = "";
        public string Description { get; set; }
        public Tournament Tournament { get; set; }
        public ObservableCollection<Round> Rounds { get; set; }
        [NotMapped]
        public List<ClassCompetitor> Resultlist { get => resultlist; set { resultlist = value; OnPropertyChanged(); } }
        List<ClassCompetitor> resultlist = new List<ClassCompetitor>();
        [NotMapped]
        public List<ClassCompetitor> TeamResultlist { get => teamResultlist; set { teamResultlist = value; OnPropertyChanged(); } }
        List<ClassCompetitor> teamResultlist = new List<ClassCompetitor>();

        /// <summary>
        /// Object initializers such as the one in CreateStructureCopy run after this constructor
        /// and overwrite these defaults, including department 1.
        /// </summary>
        public Class()
        {
            Settings = new ClassSettings();
            Localization.GetText("NewClass");
            Rounds = new ObservableCollection<Round>();
            DepartementNr = 1;
        }

        public override string ToString()
        {
            if (!string.IsNullOrEmpty(Name))
            {
                return Name;
            }
            return Settings.ToString();
        }
        /// <summary>
        /// The department suffix is added only when its text is neither empty nor "0": competition
        /// 12 with department 1 gives "12.1", and with department 0 gives "12".
        /// </summary>
        public string CompetitionAndDepartementString => CompetitionNrString + (DepartementNrString != null && DepartementNrString != "0" && DepartementNrString != "" ? "." + DepartementNrString : "");
        public string InfoString => CompetitionAndDepartementString + " - " + Name;
        public Round SelectedRound { get => selectedRound; set { selectedRound = value; OnPropertyChanged(); } }
        private Round selectedRound;
        /// <summary>
        /// Does nothing until a tournament is attached. Each list is rebuilt in its field and then
        /// assigned back through its property, so the setter's OnPropertyChanged announces the new
        /// list.
        /// </summary>
        public void Update(bool announce)
        {
            if (Tournament == null)
            {
                return;
            }
            UpdateResultlist();
            Resultlist = resultlist;
            UpdateTeamResultlist();
            TeamResultlist = teamResultlist;
        }

        private void UpdateTeamResultlist()
        {
            if (Settings.Type != ClassTypes.Team)
                return;
            teamResultlist = new List<ClassCompetitor>();
            // Rounds are walked in order. Each round's members are grouped by non-empty team name,
            // and a team's single ClassCompetitor is created the first time the name appears and
            // extended for every later round.
            foreach (Round round in Rounds)
            {
                foreach (var roundTeam in round.Startlist.Where(c => !string.IsNullOrEmpty(c.Team)).GroupBy(c => c.Team).ToList())
                {
                    List<RoundCompetitor> roundMembers = roundTeam.ToList();
                    ClassCompetitor teamCompetitor = teamResultlist.FirstOrDefault(t => t.Team == roundTeam.Key);
                    if (teamCompetitor == null)
                    {
                        teamCompetitor = ClassCompetitor.CreateTeam(roundMembers, roundTeam.Key);
                        teamResultlist.Add(teamCompetitor);
                    }
                    teamCompetitor.AddTeamRoundMembers(round, roundMembers);
                }
            }
            // ValidRidersInCurrentRound is overwritten on every AddTeamRoundMembers call, so a
            // valid team is kept only if the last round it appeared in is the selected round.
            teamResultlist = teamResultlist.Where(r => r.IsValidTeam && r.ValidRidersInCurrentRound).ToList();
            ClassTeamSorter sorter = new ClassTeamSorter(this);
            teamResultlist.Sort(sorter);
            sorter.AssignTeamRanks(teamResultlist);
        }

        private void UpdateResultlist()
        {
            // Rounds are read last to first, so each horse is created from its latest round.
            // Earlier rounds holding the same horse (matched with ==) only link to that entry.
            // Example: 8 riders in round 2 and 30 in round 1 give 8 entries from round 2, then 22
            // new entries from round 1.
            resultlist = new List<ClassCompetitor>();
            int startingRank;
            foreach (Round round in Rounds.Reverse())
            {
                // Resultlist reads the field being built here, so a medal jump-off (the last round,
                // taken first) ranks from 1 and earlier rounds rank after those already placed.
                startingRank = Resultlist.Count() + 1;
                List<ClassCompetitor> roundResultlist = new List<ClassCompetitor>();
                foreach (RoundCompetitor roundComp in round.Resultlist)
                {
                    ClassCompetitor allRoundsCompetitor = resultlist.FirstOrDefault(r => r.Horse == roundComp.Horse);
                    if (allRoundsCompetitor == null)
                    {
                        ClassCompetitor ClassCompetitor = ClassCompetitor.Create(roundComp);
                        roundResultlist.Add(ClassCompetitor);
                    }
                    else
                    {
                        allRoundsCompetitor.UpdateInPreviousRound(roundComp);
                    }
                }
                if (round.Settings.JumpOffIsMedalJumpOff)
                {
                    ClassSorter sorter = new ClassSorter();
                    sorter.AssignRanks(roundResultlist, startingRank);
                }
                if (round.IsSecondRoundOrPhase)
                {
                    ClassSecondRoundOrPhaseSorter sorter = new ClassSecondRoundOrPhaseSorter(this);
                    roundResultlist.Sort(sorter);
                    // Ranking starts after the highest rank already placed: if a medal jump-off
                    // placed ranks 1 to 3, the first entry here gets rank 4, and with an empty
                    // list it starts at 1.
                    sorter.AssignRanks(roundResultlist, resultlist.Count > 0 ? resultlist.Max(r => r.Rank.Value) + 1 : 1);
                }
                resultlist.AddRange(roundResultlist);
            }
            // Group classes re-sort and re-rank the whole combined list after all per-round
            // ranking.
            if (Settings.Type == ClassTypes.CompetitionInGroups)
            {
                ClassGroupSorter sorter = new ClassGroupSorter(this);
                resultlist.Sort(sorter);
                sorter.AssignGroupRanks(resultlist);
            }
        }
        public void Initialize()
        {
            foreach (var round in Rounds)
            {
                round.Initialize();
            }
        }
        /// <summary>
        /// Gives "12.1 Name", or only the name when there is no number.
        /// </summary>
        public string NameAndNumber
        {
            get
            {
                string nameAndNumber = CompetitionAndDepartementString ?? "";
                if (nameAndNumber.Length > 0)
                {
                    nameAndNumber += " ";
                }
                nameAndNumber += Name;
                return nameAndNumber;
            }
        }
        public Round FirstPhase => Rounds.FirstOrDefault(r => r.IsFirstPhase);
        public Round SecondPhase => Rounds.FirstOrDefault(r => r.IsSecondPhase);
        /// <summary>
        /// Tournament must be set, since it supplies TournamentNr. Without a selected round, empty
        /// exchange lists are sent and RecentRidersToCome stays null.
        /// </summary>
        public Web.Exchange.Class ToInfosystem()
        {
            Web.Exchange.Class infoClass = new Web.Exchange.Class
            {
                Paragraph = Settings.Paragraph,
                TournamentNr = Tournament.Settings.TournamentNr,
                CompetitionNr = this.CompetitionNrString,
                DepartementNr = this.DepartementNrString,
                Name = this.NameAndNumber,
            };
            Round round = SelectedRound;
            infoClass.RecentResultlist = round?.ToInfosystemResultlist() ?? new Web.Exchange.Resultlist();
            infoClass.RecentTeamResultlist = round?.ToInfosystemTeamResultlist() ?? new Web.Exchange.TeamResultlist();
            // For a two-phase class, and whenever a second phase is found, the startlist shown is
            // that of the first phase.
            if (Settings.Type == ClassTypes.TwoPhase)
            {
                round = round?.Class.Rounds.FirstOrDefault();
            }
            if (round != null && round.IsSecondPhase)
            {
                round = round.PreviousRound;
            }
            infoClass.RecentStartlist = round?.ToStartlistInfosystem() ?? new Web.Exchange.Startlist();
            round = SelectedRound;
            if (round?.IsSecondPhase == true) round = round?.PreviousRound;
            infoClass.RecentRidersToCome = round?.ToInfosystemRidersToGo();
            return infoClass;
        }
        /// <summary>
        /// With two rounds, the new jump-off gets RoundIndex 2 (zero-based) and Position 3. Its
        /// table comes from the last round that is not a jump-off, which must exist, because
        /// firstRound is read without a null check.
        /// </summary>
        public Round CreateJumpOff(string name)
        {
            Round round = new Round
            {
                Class = this,
                RoundIndex = Rounds.Count(),
                Name = name,
                Position = Rounds.Count() + 1,
            };
            var firstRound = Rounds.LastOrDefault(r => !r.Settings.IsJumpOff);
            round.Settings.Table = firstRound.Settings.Table;
            round.Settings.IsJumpOff = true;
            round.Settings.Tiebreaking = Tiebreakings.AgainstTheClock;
            round.Settings.StartingOrder = StartingOrders.Same;
            Rounds.Add(round);
            return round;
        }
        /// <summary>
        /// Tournament and result lists are not copied. Each round's structure copy is re-pointed at
        /// the new class, and the number is parsed again from CompetitionNrString.
        /// </summary>
        public Class CreateStructureCopy()
        {
            Class klasse = new Class
            {
                CompetitionNrString = CompetitionNrString,
                DepartementNr = DepartementNr,
                Description = Description,
                RideId = RideId,
                Name = Name,
                Settings = Settings.Copy(),
            };
            foreach(var round in Rounds)
            {
                Round roundCopy = round.GetStructureCopy();
                roundCopy.Class = klasse;
                klasse.Rounds.Add(roundCopy);
            }
            return klasse;
        }
    }
}
