/*
 * Models one show-jumping class and rebuilds its class-wide result lists from its rounds. `Update`
 * is the entry point. It first rebuilds the individual list by walking the rounds from last to
 * first and merging each round's competitors into one `ClassCompetitor` per horse instance. For
 * team classes it then groups each round's start list by team name into one team row per name.
 * `RoundCompetitor` and `ClassCompetitor` are linked in both directions through `ClassCompetitor`,
 * `TeamCompetitor` and `RoundCompetitors`, and `SelectedRound` decides which teams are kept and
 * what `ToInfosystem` exports. The exchange builders read those links and need `Tournament` to be
 * set.
 */
using Newtonsoft.Json;
using ShowJumping.Exchange;
using ShowJumping.Exchange.Exchange;
using ShowJumping.Exchange.Localization;
using ShowJumping.Web.Exchange;
using evdaro.Application;
using evdaro.Assorted;
using evdaro.Competition;
using evdaro.DataAccess;
using evdaro.DataAccess.Query;
using evdaro.DataAccess.Query.Clause;
using evdaro.DataAccess.Query.Parameter;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using L = ShowJumping.Exchange.Localization;


namespace ShowJumping.Timing.Competition
{
    /// <summary>
    /// Stored in the "Classes" table; the two result lists are `NotMapped`, so they are not
    /// persisted and exist only after `Update` has rebuilt them.
    /// </summary>
    [Table("Classes")]
    public class Class : BindableBase
    {
        private string _name = "";
        private string _category = "";
        private string _competitionRule = "";
        /// <summary>
        /// Replaced with a new list on every `UpdateResultlist` call, so callers holding the old
        /// reference keep a stale list.
        /// </summary>
        private List<ClassCompetitor> resultlist = new List<ClassCompetitor>();
        private List<ClassCompetitor> teamResultlist = new List<ClassCompetitor>();
        private int _rideId;
        private int _competitionNr;
        /// <summary>
        /// Cached text form of the competition number; null means it is derived from
        /// `CompetitionNr` on the next read. Setting `CompetitionNr` directly does not refresh a
        /// string that is already cached.
        /// </summary>
        private string _competitionNrString;
        private int _departementNr;
        private string _departementNrString;

        public int Id { get; set; }

        public ClassSettings Settings { get; set; }

        public int RideId
        {
            get { return _rideId; }
            set
            {
                _rideId = value;
                OnPropertyChanged(nameof(RideId));
            }
        }
        /// <summary>
        /// Raises no change notification; UI edits go through `CompetitionNrString`, which updates
        /// this value and notifies.
        /// </summary>
        public int CompetitionNr
        {
            get { return _competitionNr; }
            set
            {
                _competitionNr = value;
            }
        }
        public string CompetitionNrString
        {
            get
            {
                if (_competitionNrString == null)
                {
                    _competitionNrString = CompetitionNr.ToString();
                }

                return _competitionNrString;
            }
            set
            {
                // The text is kept exactly as entered for display, while the integer gets whatever
                // `ExcelHelper.GetInt` parses from it.
                _competitionNrString = value;
                CompetitionNr = ExcelHelper.GetInt(value);
                OnPropertyChanged(nameof(CompetitionNrString));
            }
        }

        public int DepartementNr
        {
            get { return _departementNr; }
            set
            {
                _departementNr = value;
            }
        }
        /// <summary>
        /// Same lazy-cache pattern as `CompetitionNrString`: the typed text is kept and
        /// `DepartementNr` holds its parsed integer.
        /// </summary>
        public string DepartementNrString
        {
            get
            {
                if (_departementNrString == null)
                {
                    _departementNrString = DepartementNr.ToString();
                }

                return _departementNrString;
            }
            set
            {
                _departementNrString = value;
                DepartementNr = ExcelHelper.GetInt(value);
                OnPropertyChanged(nameof(DepartementNrString));
            }
        }


        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        public string Category {
            get
            {
                return _category;
            }
            set
            {
                _category = value;
                OnPropertyChanged(nameof(Category));
            }
        }

        public string CompetitionRule
        {
            get
            {
                return _competitionRule;
            }
            set
            {
                _competitionRule = value;
                OnPropertyChanged(nameof(CompetitionRule));
            }
        }

        public string Description { get; set; }

        public Tournament Tournament { get; set; }

        public ObservableCollection<Round> Rounds { get; set; }

        [NotMapped]
        public List<ClassCompetitor> Resultlist
        {
            get
            {
                return resultlist;
            }
            set
            {
                resultlist = value;
                OnPropertyChanged(nameof(Resultlist));
            }
        }

        [NotMapped]
        public List<ClassCompetitor> TeamResultlist
        {
            get
            {
                return teamResultlist;
            }
            set
            {
                teamResultlist = value;
                OnPropertyChanged(nameof(TeamResultlist));
            }
        }
        /// <summary>
        /// `Settings` and `Rounds` start non-null, so other members dereference them without
        /// checks. With departement 1, `DepartementNrString` reads "1" until it is set.
        /// </summary>
        public Class()
        {
            Settings = new ClassSettings();
            var localizationText = L.Localization.GetText("NewClass");
            Rounds = new ObservableCollection<Round>();
            DepartementNr = 1;
        }

        /// <summary>
        /// Falls back to the settings' own text when no name has been entered.
        /// </summary>
        public override string ToString()
        {
            if (!string.IsNullOrEmpty(Name))
            {
                return Name;
            }

            return Settings.ToString();
        }

        public string CompetitionAndDepartementString
        {
            get
            {
                // Appends the departement only when it is set and not "0". For example,
                // competition "12" with departement "2" gives "12.2", and with departement "0"
                // gives "12".
                return CompetitionNrString + ((DepartementNrString != null) && (DepartementNrString != "0") && (DepartementNrString != "") ? "." + DepartementNrString : "");
            }
        }
        public string InfoString
        {
            get
            {
                return CompetitionAndDepartementString + " - " + Name;
            }
        }
        private Round selectedRound;
        public Round SelectedRound
        {
            get { return selectedRound; }
            set
            {
                selectedRound = value;
                OnPropertyChanged(nameof(SelectedRound));
            }
        }

        /// <summary>
        /// Does nothing until the class belongs to a tournament. Assigning each rebuilt field back
        /// through its property raises `PropertyChanged`; the private rebuild methods write the
        /// fields directly and notify nobody.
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

        /// <summary>
        /// Runs only for team classes. Rounds are processed in order, and each team name keeps a
        /// single row across rounds. `AddTeamRoundMembers` overwrites `ValidRidersInCurrentRound`
        /// on every call, so the filter below keeps a team only if the last round in which it had
        /// members is the `SelectedRound`.
        /// </summary>
        private void UpdateTeamResultlist()
        {
            if (Settings.Type != ClassTypes.Team)
            {
                return;
            }

            // A fresh list, and therefore fresh team objects, on every rebuild, so `IsValidTeam`
            // cannot carry over from an earlier `Update`.
            this.teamResultlist = new List<ClassCompetitor>();

            foreach ( Round round in this.Rounds)
            {
                // Riders without a team name are left out, and grouping is by the exact team
                // string.
                var teams = round.Startlist.Where(c => !string.IsNullOrEmpty(c.Team)).GroupBy(c => c.Team).ToList();

                foreach ( var roundTeam in teams)
                {
                    var members = roundTeam.ToList();

                    ClassCompetitor team = teamResultlist.FirstOrDefault(t => t.Team == roundTeam.Key);
                    if (team == null)
                    {
                        team = ClassCompetitor.CreateTeam(members, roundTeam.Key);
                        teamResultlist.Add(team);
                    }

                    // Also re-points each member's `TeamCompetitor` to this row, which the
                    // individual exchange rows later read for the team rank.
                    team.AddTeamRoundMembers(round, members);
                }
            }

            // Drops teams that never had enough counting members, and teams whose last processed
            // round is not the selected one.
            this.teamResultlist = this.teamResultlist.Where(r => r.IsValidTeam && r.ValidRidersInCurrentRound).ToList();

            //Sortieren
            ClassTeamSorter sorter = new ClassTeamSorter(this);

            this.teamResultlist.Sort(sorter);
            // Ranks are assigned only after sorting, so they follow the `ClassTeamSorter` order.
            sorter.AssignTeamRanks( this.teamResultlist);
        }

        /// <summary>
        /// Rounds are walked from last to first, so each horse's row is created from its latest
        /// round; earlier rounds only attach through `UpdateInPreviousRound`. Each round's new rows
        /// are appended after all rows from later rounds, so horses that reached later rounds come
        /// first. A horse is matched by object reference, so two different `Horse` instances for
        /// the same horse produce two rows.
        /// </summary>
        private void UpdateResultlist()
        {
            resultlist = new List<ClassCompetitor>();

            int rank = 0;
            foreach ( Round round in this.Rounds.Reverse() )
            {
                // `Resultlist` returns the list being rebuilt, so this is one past the rows placed
                // so far. For example, with 5 rows already taken from later rounds, this round's
                // medal jump-off ranks start at 6.
                rank = Resultlist.Count() + 1;
                var roundResultlist = new List<ClassCompetitor>();

                foreach ( RoundCompetitor roundComp in round.Resultlist)
                {

                    ClassCompetitor competitor = resultlist.FirstOrDefault(r => object.ReferenceEquals(r.Horse, roundComp.Horse));

                    if (competitor == null)
                    {
                        var newClassComp = ClassCompetitor.Create(roundComp);

                        roundResultlist.Add(newClassComp);
                    }
                    else
                    {
                        competitor.UpdateInPreviousRound(roundComp);
                    }

                }

                // Only this round's newly added rows are ranked here; rows already placed from
                // later rounds keep their ranks.
                if (round.Settings.JumpOffIsMedalJumpOff)
                {
                    var sorter = new ClassSorter();
                    sorter.AssignRanks(roundResultlist, rank);
                }

                // New rows from a second round or phase are sorted and numbered after the highest
                // rank already present. For example, a maximum rank of 8 makes them start at 9,
                // and an empty list makes them start at 1.
                if (round.IsSecondRoundOrPhase)
                {
                    var sorter = new ClassSecondRoundOrPhaseSorter(this);
                    roundResultlist.Sort(sorter);
                    sorter.AssignRanks(roundResultlist, (resultlist.Count > 0 ? resultlist.Max(r => r.Rank.Value) : 0) + 1);
                }

                resultlist.AddRange(roundResultlist);

            }

            //Sortieren
            if (Settings.Type == ClassTypes.OpenGroupCompetition)
            {
                var groupSorter = new ClassGroupSorter(this);
                resultlist.Sort(groupSorter);

                groupSorter.AssignGroupRanks(resultlist);
            }
        }

        /// <summary>
        /// Delegates to each round in order; the class itself holds nothing to initialize.
        /// </summary>
        public void Initialize()
        {
            foreach (Round round in Rounds)
            {
                round.Initialize();
            }
        }

        /// <summary>
        /// Gives, for example, "12.2 Name", or just the name when the number text is empty.
        /// </summary>
        public string NameAndNumber
        {
            get
            {
                string value = CompetitionAndDepartementString ?? "";

                if (value.Length > 0)
                {
                    value += " ";
                }

                value += Name;
                return value;
            }
        }

        /// <summary>
        /// The first round flagged as the first phase, or null when none is flagged.
        /// </summary>
        public Round FirstPhase
        {
            get
            {
                return Rounds.FirstOrDefault(r => r.IsFirstPhase);
            }
        }

        public Round SecondPhase
        {
            get
            {
                return Rounds.FirstOrDefault(r => r.IsSecondPhase);
            }
        }

        /// <summary>
        /// Builds the exchange snapshot of the class and dereferences `Tournament` without a check.
        /// Results come from `SelectedRound`, with empty lists when no round is selected.
        /// </summary>
        public Web.Exchange.Class ToInfosystem()
        {
            Web.Exchange.Class c = new Web.Exchange.Class() { Paragraph = this.Settings.Paragraph, TournamentNr = this.Tournament.Settings.TournamentNr, CompetitionNr = CompetitionNrString, DepartementNr = DepartementNrString, Name = this.NameAndNumber };

            Round round = SelectedRound;

            c.RecentResultlist = round?.ToInfosystemResultlist() ?? new ShowJumping.Web.Exchange.Resultlist();
            c.RecentTeamResultlist = round?.ToInfosystemTeamResultlist() ?? new ShowJumping.Web.Exchange.TeamResultlist();

            // For arriving competitions the start list is taken from the first round of the
            // selected round's class.
            if (Settings.Type == ClassTypes.ArrivingCompetition)
            {
                round = round?.Class?.Rounds.FirstOrDefault();
            }

            //zweite Ankommenrunde -> ankommende Reiter sind die Reiter der vorherigen Runde!
            if (round != null && round.IsSecondPhase)
            {
                round = round.PreviousRound;
            }

            // When there is no round to read, an empty start list is sent rather than null.
            c.RecentStartlist = round?.ToStartlistInfosystem() ?? new ShowJumping.Web.Exchange.Startlist();

            //Reiter, die noch starten
            round = SelectedRound;
            //zweite Ankommenrunde -> ankommende Reiter sind die Reiter der vorherigen Runde!
            if (round != null && round.IsSecondPhase)
            {
                round = round.PreviousRound;
            }
            c.RecentRidersToCome = round?.ToInfosystemRidersToGo(); //Diese machen kein Sinn bei Zeitspringen, Funkstoppersystem etc. da kennen wir die Startreihenfolge erst nach dem Parcours'
            return c;
        }

        /// <summary>
        /// Appends a jump-off round whose `RoundIndex` is 0-based and whose `Position` is 1-based.
        /// With 2 rounds, for example, it gets index 2 and position 3. At least one non-jump-off
        /// round must exist, because its table is copied without a null check.
        /// </summary>
        public Round CreateJumpOff(string name)
        {
            Round r = new Round() { Class = this, RoundIndex = Rounds.Count(), Name = name, Position = Rounds.Count() + 1 };
            Round lastRealRound = Rounds.LastOrDefault(round => !round.Settings.IsJumpOff);
            r.Settings.Table = lastRealRound.Settings.Table;
            r.Settings.IsJumpOff = true;
            r.Settings.Tiebreaking = Tiebreakings.Runtime;
            r.Settings.StartingOrder = StartingOrders.RaisingFaults;
            Rounds.Add(r);
            return r;
        }

        /// <summary>
        /// Copies identity, settings and the structure of every round, but no results. `Tournament`
        /// is not copied, so `Update` on the copy returns early until it is set. Only the integer
        /// departement is copied, so the copy's departement text is re-derived from it, and text
        /// such as "2a" becomes just its parsed number.
        /// </summary>
        public Class CreateStructureCopy()
        {
            Class copy = new Class() { CompetitionNrString = CompetitionNrString, DepartementNr = DepartementNr, Description = Description, RideId = RideId, Name = Name, Settings = Settings.Copy() };
            foreach (Round oldRound in Rounds)
            {
                Round round = oldRound.GetStructureCopy();
                // Each copied round is re-pointed to the new class so that later lookups through
                // `round.Class` reach the copy.
                round.Class = copy;
                copy.Rounds.Add(round);
            }

            return copy;
        }
    }

    /// <summary>
    /// One class-wide result row. For an individual it aggregates one horse's `RoundCompetitor`
    /// entries across rounds; for a team it aggregates the team's members. The private constructor
    /// makes `Create` and `CreateTeam` the only ways to build one.
    /// </summary>
    public class ClassCompetitor : Competitor
    {
        private ClassCompetitor()
        { }

        /// <summary>
        /// Seeds every total from the horse's latest round. `Rank` is a new object built from the
        /// round's rank, and `Runtime` is cloned, so later adjustments here do not change the round
        /// competitor's own values. It also sets the back-link from the round competitor to this
        /// row.
        /// </summary>
        public static ClassCompetitor Create(RoundCompetitor latestRoundComp)
        {
            ClassCompetitor competitor = new ClassCompetitor()
            {
                Class = latestRoundComp.Round.Class,
                LatestRoundCompetitor = latestRoundComp,
                Bib = latestRoundComp.Bib,
                Rider = latestRoundComp.Rider,
                Horse = latestRoundComp.Horse,
                Members = latestRoundComp.Members,
                Team = latestRoundComp.Team,
                Status = latestRoundComp.Status,
                JumpOffNr = latestRoundComp.JumpOffNr,
                Rank = new Rank(latestRoundComp.Rank),
                TotalObstacleFaults = latestRoundComp.PointsOrFaults,
                TotalTimeFaults = latestRoundComp.TimeExceedingFaults,
                TotalScore = latestRoundComp.TotalScore,
                TotalPointsOrFaults = latestRoundComp.TotalPointsOrFaults,
                Runtime = latestRoundComp.Runtime.Clone(),
                JudgeStyleScore = latestRoundComp.JudgeScore
            };

            competitor.RoundCompetitors.Add(latestRoundComp);
            latestRoundComp.ClassCompetitor = competitor;

            // Must run after the totals are seeded, because it adds the previous round's values on
            // top of them.
            competitor.CheckSecondPhaseOrRound(latestRoundComp);

            return competitor;
        }

        /// <summary>
        /// Because rounds are visited from last to first, `RoundCompetitors` ends up ordered
        /// latest-first. The jump-off number is taken from the previous round only while it still
        /// equals the latest round's value, so in practice only the first earlier round visited can
        /// change it.
        /// </summary>
        internal void UpdateInPreviousRound(RoundCompetitor previousRoundCompetitor)
        {
            RoundCompetitors.Add(previousRoundCompetitor);

            if (LatestRoundCompetitor.Round.Startlist.Count() == 1 && LatestRoundCompetitor.Round.Settings.JumpOffIsMedalJumpOff)
            {
                if (LatestRoundCompetitor.JumpOffNr == JumpOffNr)
                {
                    JumpOffNr = previousRoundCompetitor.JumpOffNr;
                }
            }

            previousRoundCompetitor.ClassCompetitor = this;
        }

        /// <summary>
        /// Applies only when the round is a second round or phase and the horse rode the previous
        /// round. Rank is cleared to 0 so that `UpdateResultlist` renumbers the row. Custom classes
        /// add the previous round's totals and choose the runtime by `TwoRoundsRankingType`; for
        /// example, with `SumRuntimeRounds`, runtimes of 62 and 40 give 102. Arriving competitions
        /// add the previous totals but keep the current phase's runtime. Any other enum value
        /// throws, which aborts the whole `Update`.
        /// </summary>
        private void CheckSecondPhaseOrRound(RoundCompetitor roundComp)
        {
            if (roundComp.Round.IsSecondRoundOrPhase && (roundComp).PreviousRoundCompetitor != null)
            {
                this.Rank.Value = 0;
                if (roundComp.Round.Class.Settings.Type == ClassTypes.Custom)
                {
                    this.TotalObstacleFaults += roundComp.PreviousRoundCompetitor.TotalPointsOrFaults;
                    this.TotalTimeFaults += roundComp.PreviousRoundCompetitor.TimeExceedingFaults;
                    this.TotalPointsOrFaults += roundComp.PreviousRoundCompetitor.TotalPointsOrFaults;
                    this.TotalScore += roundComp.PreviousRoundCompetitor.TotalScore;
                    switch (roundComp.Round.Class.Settings.TwoRoundsRankingType)
                    {
                        case TwoRoundsRankingTypes.NotRelevant:
                            this.Runtime.Value = 0;
                            break;

                        case TwoRoundsRankingTypes.SumRuntimeRounds:
                            this.Runtime.Value += roundComp.PreviousRoundCompetitor.Runtime.Value;
                            break;

                        case TwoRoundsRankingTypes.RuntimeFirstRound:
                            this.Runtime.Value = roundComp.PreviousRoundCompetitor.Runtime.Value;
                            break;

                        case TwoRoundsRankingTypes.RuntimeSecondRound:
                            this.Runtime.Value = roundComp.Runtime.Value;
                            break;

                        case TwoRoundsRankingTypes.FullAndJumpOffRuntime:
                            this.Runtime.Value = roundComp.Runtime.Value;
                            break;

                        default:
                            throw new NotSupportedException();
                    }
                }

                if (roundComp.Round.Class.Settings.Type == ClassTypes.ArrivingCompetition)
                {
                    switch (roundComp.Round.Class.Settings.TwoPhasesRankingType)
                    {
                        case TwoPhasesRankingTypes.NotRelevant:
                            break;

                        case TwoPhasesRankingTypes.SumRuntimeRounds:
                            if (roundComp.PreviousRoundCompetitor != null)
                            {
                                this.TotalObstacleFaults += roundComp.PreviousRoundCompetitor.TotalPointsOrFaults;
                                this.TotalTimeFaults += roundComp.PreviousRoundCompetitor.TimeExceedingFaults;
                                this.TotalPointsOrFaults += roundComp.PreviousRoundCompetitor.TotalPointsOrFaults;
                                this.TotalScore += roundComp.PreviousRoundCompetitor.TotalScore;
                            }
                            this.Runtime.Value = roundComp.Runtime.Value;
                            break;

                        default:
                            throw new NotSupportedException();
                    }
                }
            }
        }

        /// <summary>
        /// `members` must not be empty, because the class and the latest round competitor are taken
        /// from its first entry. The placeholder rider and horse carry the team name so that name
        /// columns show it. Setting `Members` makes `IsTeam` true. The totals start at their
        /// default of 0 and grow in `AddTeamRoundMembers`.
        /// </summary>
        public static ClassCompetitor CreateTeam(List<RoundCompetitor> members, string teamName)
        {
            ClassCompetitor competitor = new ClassCompetitor()
            {
                Class = members.First().Round.Class,
                LatestRoundCompetitor = members.First(),
                Bib = 0
            };
            competitor.Rider = new Rider() { Lastname = teamName };
            competitor.Horse = new Horse() { Name = teamName };
            competitor.Members = members;
            competitor.Team = competitor.LatestRoundCompetitor.Team;
            competitor.JumpOffNr = competitor.LatestRoundCompetitor.JumpOffNr;
            competitor.Rank = new Rank();
            competitor.Runtime = new evdaro.Competition.Time();
            return competitor;
        }

        /// <summary>
        /// Called once per round in which the team has members. Every member is first marked as
        /// belonging to this team and as not counting. The team becomes valid once at least
        /// `TeamMembersCount` members with status None have finished or have faults, and it never
        /// turns invalid again. In a jump-off round the totals are reset, so only the jump-off
        /// counts.
        /// </summary>
        public void AddTeamRoundMembers(Round round, List<RoundCompetitor> roundMembers)
        {
            roundMembers.ForEach(m => { m.TeamCompetitor = this; m.CountInTeam = false; });

            if (roundMembers.Count(m => (m.IsFinished || m.PointsOrFaults > 0) && m.Status == RoundCompetitorStatus.None) >= round.Settings.TeamMembersCount)
            {
                this.IsValidTeam = true;
                this.JumpOffNr = round.RoundIndex;
            }

            if (round.Settings.IsJumpOff)
            {
                this.TotalPointsOrFaults = 0;
                this.Runtime = new evdaro.Competition.Time();
            }

            if (TeamRounds == null)
            {
                TeamRounds = new ObservableCollection<TeamRound>();
            }

             // The round status is read from `IsValidTeam`, which may already be true from an
             // earlier round even if this round alone would not qualify.
             var teamRound = new TeamRound() { Round = round, Status = IsValidTeam ? RoundCompetitorStatus.None : RoundCompetitorStatus.Ranked };
            // Members are ordered by rank and then runtime, with a missing runtime sorted last.
            // Only the first `TeamMembersCount` members count. For example, with 3 counting and
            // faults 0, 4, 4 and 8 in rank order, the team scores 8 and the fourth rider is
            // dropped.
            foreach (RoundCompetitor roundMember in roundMembers.OrderBy(r => r.Rank.Value).ThenBy(r => r.Runtime?.Value ?? int.MaxValue).ToList())
            {
                // Ends as the last member in this ordering, so the team's precision settings and
                // exchange flags follow that rider.
                this.LatestRoundCompetitor = roundMember;
                teamRound.Members.Add(roundMember);
                if (teamRound.Members.Count <= roundMember.Round.Settings.TeamMembersCount)
                {
                    roundMember.CountInTeam = true;
                    teamRound.Runtime.Value += roundMember.Runtime.Value;
                    this.TotalPointsOrFaults += roundMember.TotalPointsOrFaults;
                    teamRound.TotalPointsOrFaults += roundMember.TotalPointsOrFaults;
                }
                else
                {
                    roundMember.CountInTeam = false;
                }
            }

            TeamRounds.Add(teamRound);

            // The team score equals the summed faults, and the runtime shown is the counting
            // runtime of the most recently added round.
            this.TotalScore = this.TotalPointsOrFaults;
            this.ValidRidersInCurrentRound = (round == round.Class.SelectedRound) && this.IsValidTeam;
            this.Runtime = teamRound.Runtime;
        }

        public bool IsValidTeam { get; set; }

        public bool ValidRidersInCurrentRound { get; set; }

        public ObservableCollection<TeamRound> TeamRounds { get; set; }

        public List<RoundCompetitor> RoundCompetitors { get; set; } = new List<RoundCompetitor>();

        public Class Class { get; set; }

        public RoundCompetitor LatestRoundCompetitor { get; set; }

        /// <summary>
        /// True when the selected round's selected competitor links back to this row through its
        /// `ClassCompetitor` back-link.
        /// </summary>
        public bool IsCurrentCompetitor
        {
            get
            {
                return Class.SelectedRound?.SelectedCompetitor?.ClassCompetitor == this;
            }
        }

        public List<RoundCompetitor> Members { get; set; }

        /// <summary>
        /// Depends only on `Members` being non-null. `Create` copies `Members` from the round
        /// competitor, so an individual row also counts as a team if its round competitor carries
        /// members.
        /// </summary>
        public bool IsTeam
        {
            get
            {
                return Members != null;
            }
        }

        public string Team { get; set; }

        public evdaro.Competition.Rank Rank { get; set; }

        public RoundCompetitorStatus Status { get; set; } = RoundCompetitorStatus.None;

        public int JumpOffNr { get; set; } = 0;

        public decimal JudgeStyleScore { get; set; } = 0;
        public decimal TotalScore { get; set; } = 0;

        public decimal TotalPointsOrFaults { get; set; } = 0;

        public decimal TotalObstacleFaults { get; set; } = 0;

        public decimal TotalTimeFaults { get; set; } = 0;

        public evdaro.Competition.Time Runtime { get; set; }

        /// <summary>
        /// Reverses the latest-first `RoundCompetitors` into riding order and shows each round as
        /// its status text or as faults/runtime. `Distinct` removes every repeated string, even one
        /// that is not adjacent, so "A - A - B" becomes "A - B".
        /// </summary>
        public string ResultsString
        {
            get
            {
                var resultstrings = new List<string>();
                foreach (var r in ListExtensions.Reverse(RoundCompetitors))
                {
                    resultstrings.Add((r.Status != RoundCompetitorStatus.None) ? r.StatusString : (r.TotalPointsOrFaultsCompactString + "/" + r.RuntimeString));
                }

                return string.Join(" - ", resultstrings.Distinct());
            }
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Team rows and aggregate-ranking classes show the team name. Other rows show "horse /
        /// rider", followed by the team in parentheses when set, and need `Class` to be non-null.
        /// </summary>
        public string Name
        {
            get
            {
                if (IsTeam)
                {
                    return Team;
                }

                if (Class.Settings.Type == ClassTypes.AggregateRanking)
                {
                    return Team;
                }

                return HorseName + " / " + RiderName + (!string.IsNullOrEmpty(Team) ? " (" + Team + ")" : "");
            }
        }

        public string HorseName
        {
            get
            {
                if (Horse == null)
                {
                    return "";
                }

                return Horse.Name;
            }
        }

        public string HorseHeadNr
        {
            get
            {
                if (Horse == null)
                {
                    return "";
                }

                return Horse.HeadNr;
            }
        }


        public string HorseDescendant
        {
            get
            {
                if (Horse == null)
                {
                    return "";
                }

                return Horse.Descendant;
            }
        }

        public string RiderName
        {
            get
            {
                if (Rider == null)
                {
                    return "";
                }

                return Rider.Name;
            }
        }

        public string RiderNameForOutput
        {
            get
            {
                if (Rider == null)
                {
                    return "";
                }

                return Rider.NameForOutput;
            }
        }

        public string RiderCode
        {
            get
            {
                if (Rider == null)
                {
                    return "";
                }

                return Rider.Code;
            }
        }

        public string RiderNation
        {
            get
            {
                if (Rider == null)
                {
                    return "";
                }

                return Rider.Nation;
            }
        }

        /// <summary>
        /// The star is shown only when the class setting enables it; a row without a class never
        /// shows one.
        /// </summary>
        public string RiderLicenseStar
        {
            get
            {
                if (Rider == null || !(Class?.Settings.ShowStarForSpecialRiders ?? false))
                {
                    return "";
                }

                return Rider.LicenseStar;
            }
        }

        /// <summary>
        /// A bib of 0 or less prints as blank, which covers team rows created with bib 0.
        /// </summary>
        public string BibString
        {
            get
            {
                if (Bib <= 0)
                {
                    return "";
                }
                return Bib.ToString();
            }
        }

        /// <summary>
        /// Formatted with the precision of the latest round's class; `Runtime` must be non-null.
        /// </summary>
        public string RuntimeString
        {
            get
            {
                return Runtime.ToSecondsString(LatestRoundCompetitor.Round.Class.Settings.TimePrecision);
            }
        }

        public string TotalPointsOrFaultsString
        {
            get
            {
                return TotalPointsOrFaults.ToString(LatestRoundCompetitor.Round.Class.Settings.PointsPrecisionFormat);
            }
        }

        /// <summary>
        /// A number is shown only for status None, and `Ranked` shows nothing. The other statuses
        /// are looked up as localized text keyed by the enum name, and any status not listed
        /// throws.
        /// </summary>
        public string TotalString
        {
            get
            {
                switch (Status)
                {
                    case RoundCompetitorStatus.None:
                        return TotalScore.ToString(LatestRoundCompetitor.Round.Class.Settings.PointsPrecisionFormat);

                    case RoundCompetitorStatus.NotAttended:
                    case RoundCompetitorStatus.ABC:
                    case RoundCompetitorStatus.Withdraw:
                    case RoundCompetitorStatus.Eliminated:
                    case RoundCompetitorStatus.Disabled:
                        return L.Localization.GetText(Status.ToString());

                    case RoundCompetitorStatus.Ranked:
                        return "";

                    default:
                        throw new NotSupportedException();
                }
            }
        }

        /// <summary>
        /// Ranks of 0 (cleared or unranked) and `Int32.MaxValue` print nothing. Rank 3, for
        /// example, prints "3." followed by the optional star.
        /// </summary>
        public string RankString
        {
            get
            {
                return (Rank.Value > 0 && Rank.Value < Int32.MaxValue ? Rank.Value.ToString() + "." : "") + RiderLicenseStar;
            }
        }

        /// <summary>
        /// Table C sends the total score as seconds; tables other than A, A with break time and C
        /// throw.
        /// </summary>
        public evdaro.Competition.Time RuntimeForExchange
        {
            get
            {
                switch (LatestRoundCompetitor.Round.Settings.Table)
                {
                    case Tables.TableA:
                    case Tables.TableAWithBreaktime:
                        return Runtime;
                    case Tables.TableC:
                        return evdaro.Competition.Time.FromSeconds(TotalScore);
                    default:
                        throw new NotSupportedException();
                }
            }
        }

        /// <summary>
        /// A null round gives null instead of searching; otherwise this finds the entry whose round
        /// is the given one, or null when the horse did not ride it.
        /// </summary>
        public RoundCompetitor GetRound(Round round)
        {
            if (round == null)
            {
                return null;
            }

            return RoundCompetitors.FirstOrDefault(r => r.Round == round);
        }

        /// <summary>
        /// Null when the horse did not ride the class's first round.
        /// </summary>
        public RoundCompetitor FirstRound
        {
            get
            {
                return GetRound(Class.Rounds.FirstOrDefault());
            }
        }

        public RoundCompetitor FirstPhase
        {
            get
            {
                return GetRound(Class.Rounds.FirstOrDefault(r => r.IsFirstPhase));
            }
        }

        public RoundCompetitor SecondPhase
        {
            get
            {
                return GetRound(Class.Rounds.FirstOrDefault(r => r.IsSecondPhase));
            }
        }

        /// <summary>
        /// Builds one row for the exchange result list. When the status is not None, faults and
        /// time are blank. In table C the total appears only once it has been released, and until
        /// then the runtime is shown in parentheses.
        /// </summary>
        internal ResultlistCompetitor ToInfosystem(Round round)
        {
            var c = new ResultlistCompetitor();
            c.Bib = this.BibString;
            c.HeadNr = this.HorseHeadNr;
            c.Rider = this.RiderNameForOutput;
            c.RiderCode = this.RiderCode;
            c.Nation = this.RiderNation;
            c.Horse = this.HorseName;
            c.HorseDescendant = this.HorseDescendant;
            c.Rank = this.RankString;

            if (Status == RoundCompetitorStatus.None)
            {
                c.Faults = this.TotalPointsOrFaultsString;

                if (round.Settings.Table == Tables.TableC)
                {
                    if (LatestRoundCompetitor.IsTableCTotalReleased)
                    {
                        c.Time = this.TotalString;
                    }
                    else
                    {
                        c.Time = "(" + this.RuntimeString + ")";
                    }
                }
                else
                {
                    c.Time = this.RuntimeString;
                }
            }
            else
            {
                c.Faults = "";
                c.Time = "";
            }

            c.Total = this.TotalString;
            c.JumpOffNr = JumpOffNr > 0 ? JumpOffNr.ToString() : "";

            // The team rank is available only after `UpdateTeamResultlist` has set
            // `TeamCompetitor` on the latest round competitor.
            if (LatestRoundCompetitor?.TeamCompetitor != null)
            {
                c.TeamRank = LatestRoundCompetitor.TeamCompetitor.RankString;
            }

            // Marks the row of the rider currently selected in the round, unless that rider is
            // already ranked.
            if ((round.SelectedCompetitor == LatestRoundCompetitor) && (LatestRoundCompetitor.Status != RoundCompetitorStatus.Ranked))
            {
                c.IsFinished = true;
            }

            // When no active rider is selected, the tournament's previously selected competitor is
            // marked instead; this branch dereferences `round.Class.Tournament`.
            if ((round.SelectedCompetitor == null) || (round.SelectedCompetitor.Status == RoundCompetitorStatus.Ranked))
            {
                if ((round.Class.Tournament.PreviousSelectedCompetitor == LatestRoundCompetitor) && (LatestRoundCompetitor.Status != RoundCompetitorStatus.Ranked))
                {
                    c.IsFinished = true;
                }
            }


            return c;
        }

        /// <summary>
        /// Same field rules as `ToInfosystem`, but without rider code, descendant or team rank. It
        /// uses `RiderName` instead of `RiderNameForOutput` and checks rider and horse for null
        /// itself.
        /// </summary>
        internal TeamResultlistCompetitor ToInfosystemTeam(Round round)
        {
            var c = new TeamResultlistCompetitor();
            c.Bib = this.BibString;
            c.HeadNr = this.Horse != null ? this.HorseHeadNr : "";
            c.Rider = this.Rider != null ? this.RiderName : "";
            c.Horse = this.Horse != null ? this.HorseName : "";
            c.Nation = this.Rider != null ? this.RiderNation : "";
            c.Rank = this.RankString;
            if (Status == RoundCompetitorStatus.None)
            {
                c.Faults = this.TotalPointsOrFaultsString;

                if (round.Settings.Table == Tables.TableC)
                {
                    if (LatestRoundCompetitor.IsTableCTotalReleased)
                    {
                        c.Time = this.TotalString;
                    }
                    else
                    {
                        c.Time = "(" + this.RuntimeString + ")";
                    }

                }
                else
                {
                    c.Time = this.RuntimeString;
                }
            }
            else
            {
                c.Faults = "";
                c.Time = "";
            }
            c.Total = this.TotalString;
            c.JumpOffNr = JumpOffNr > 0 ? JumpOffNr.ToString() : "";

            // Same finished-row marking as the individual rows, based on this row's latest round
            // competitor.
            if ((round.SelectedCompetitor == LatestRoundCompetitor) && (LatestRoundCompetitor.Status != RoundCompetitorStatus.Ranked))
            {
                c.IsFinished = true;
            }

            if ((round.SelectedCompetitor == null) || (round.SelectedCompetitor.Status == RoundCompetitorStatus.Ranked))
            {
                if ((round.Class.Tournament.PreviousSelectedCompetitor == LatestRoundCompetitor) && (LatestRoundCompetitor.Status != RoundCompetitorStatus.Ranked))
                {
                    c.IsFinished = true;
                }
            }

            return c;
        }

        /// <summary>
        /// The target class must have the same number of rounds, and rounds are paired by position.
        /// Rounds this horse did not ride are skipped, and each copied round competitor is
        /// recalculated by `Update` in its new round.
        /// </summary>
        public void CopyTo(Class klasse)
        {
            if (klasse.Rounds.Count != this.Class.Rounds.Count)
            {
                // Thrown before anything is copied, so a mismatched target is left unchanged.
                throw new ArgumentOutOfRangeException();
            }

            for (int i = 0; i < Class.Rounds.Count; i++)
            {
                Round round = Class.Rounds[i];
                Round roundTo = klasse.Rounds[i];

                var roundComp = this.GetRound(round);
                if (roundComp != null)
                {
                    RoundCompetitor roundCompTo = roundComp.CopyTo(roundTo);
                    roundCompTo.Update();
                }
            }
        }
    }
}
