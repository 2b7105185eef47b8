/*
 * Represents one horse-and-rider pair, or a whole team, across all rounds of a class. Create
 * builds the entry from the latest round the pair rode, and UpdateInPreviousRound then links each
 * earlier round to it. CheckSecondPhaseOrRound combines first and second round or phase totals
 * according to the class settings. CreateTeam and AddTeamRoundMembers build team entries round by
 * round from their best-placed members. The remaining members format names, ranks, times and
 * totals and produce Web.Exchange result rows, while round entries and this object point back at
 * each other.
 */
using evdaro.Assorted;
using ShowJumping.Exchange.Localization;
using evdaro.Competition;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System;

namespace ShowJumping.Timing.Competition
{
    public class ClassCompetitor : Competitor
    {
        public Class Class { get; set; }
        /// <summary>
        /// For individuals this is the latest round ridden; for teams it is the last member
        /// processed by AddTeamRoundMembers. The formatting properties read class settings through
        /// it, so it must be set.
        /// </summary>
        public RoundCompetitor LatestRoundCompetitor { get; set; }
        public List<RoundCompetitor> Members { get; set; }
        public string Team { get; set; }
        /// <summary>
        /// Filled latest round first: Create adds the latest round's entry, and each
        /// UpdateInPreviousRound call appends an earlier one.
        /// </summary>
        public List<RoundCompetitor> RoundCompetitors { get; set; } = new List<RoundCompetitor>();
        public Rank Rank { get; set; }
        public RoundCompetitorStatus Status { get; set; }
        public int JumpOffNr { get; set; }
        public decimal JudgeStyleScore { get; set; }
        public decimal TotalScore { get; set; }
        public decimal TotalPointsOrFaults { get; set; }
        public decimal TotalObstacleFaults { get; set; }
        public decimal TotalTimeFaults { get; set; }
        public Time Runtime { get; set; }
        /// <summary>
        /// True when the selected round's selected entry links back to this object through the
        /// back-link set in Create or UpdateInPreviousRound.
        /// </summary>
        public bool IsCurrentCompetitor => Class.SelectedRound?.SelectedCompetitor?.ClassCompetitor == this;
        /// <summary>
        /// Reverses RoundCompetitors to list rounds from first to last. Each round shows as
        /// points/runtime when classified and as its status text otherwise, e.g. "4/72.31 -
        /// 0/38.10". Distinct drops repeated texts, so two rounds with the same status show it
        /// once.
        /// </summary>
        public string ResultsString
        {
            get
            {
                List<string> s = new List<string>();
                foreach (RoundCompetitor comp in ListExtensions.Reverse(RoundCompetitors))
                {
                    s.Add(comp.Status == RoundCompetitorStatus.Classified ? comp.TotalPointsOrFaultsCompactString + "/" + comp.RuntimeString : comp.StatusString);
                }
                return string.Join(" - ", s.Distinct());
            }
        }

        /// <summary>
        /// Instances come only from Create or CreateTeam.
        /// </summary>
        private ClassCompetitor()
        {

        }
        /// <summary>
        /// Rank is wrapped in a new Rank and Runtime is taken through Clone, because
        /// CheckSecondPhaseOrRound writes Rank.Value and Runtime.Value on this entry. Totals start
        /// from the latest round alone.
        /// </summary>
        public static ClassCompetitor Create(RoundCompetitor latestRoundComp)
        {
            ClassCompetitor classComp = new ClassCompetitor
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
                JudgeStyleScore = latestRoundComp.JudgeScore,
            };
            classComp.RoundCompetitors.Add(latestRoundComp);
            // The back-link lets the round entry reach its class entry, as IsCurrentCompetitor
            // relies on.
            latestRoundComp.ClassCompetitor = classComp;
            classComp.CheckSecondPhaseOrRound(latestRoundComp);
            return classComp;
        }
        /// <summary>
        /// Called for each earlier round holding the same horse. If the latest round is a medal
        /// jump-off with a single starter and JumpOffNr still equals that round's, the earlier
        /// round's JumpOffNr is taken over.
        /// </summary>
        internal void UpdateInPreviousRound(RoundCompetitor previousRoundCompetitor)
        {
            RoundCompetitors.Add(previousRoundCompetitor);
            if (LatestRoundCompetitor.Round.Startlist.Count() == 1 && LatestRoundCompetitor.Round.Settings.JumpOffIsMedalJumpOff && LatestRoundCompetitor.JumpOffNr == JumpOffNr)
            {
                JumpOffNr = previousRoundCompetitor.JumpOffNr;
            }
            previousRoundCompetitor.ClassCompetitor = this;
        }
        /// <summary>
        /// Only second-round or second-phase entries with a previous-round entry change. Their rank
        /// is reset to 0 for the sorter in Class to reassign, and class types other than TwoRounds
        /// and TwoPhase leave the totals untouched. Unknown ranking types throw
        /// NotSupportedException.
        /// </summary>
        private void CheckSecondPhaseOrRound(RoundCompetitor roundComp)
        {
            if (roundComp.Round.IsSecondRoundOrPhase && roundComp.PreviousRoundCompetitor != null)
            {
                Rank.Value = 0;
                if (roundComp.Round.Class.Settings.Type == ClassTypes.TwoRounds)
                {
                    TotalObstacleFaults += roundComp.PreviousRoundCompetitor.PointsOrFaults;
                    TotalTimeFaults += roundComp.PreviousRoundCompetitor.TimeExceedingFaults;
                    TotalPointsOrFaults += roundComp.PreviousRoundCompetitor.TotalPointsOrFaults;
                    TotalScore += roundComp.PreviousRoundCompetitor.TotalScore;
                    // Penalties and scores add up over both rounds, and only the runtime depends
                    // on the ranking type. Example with 4 faults in 70.5 s, then 0 faults in 40.2
                    // s: the total is 4 faults, and the runtime is 0, 110.7, 70.5 or 40.2 s for
                    // the first four cases in order.
                    switch (roundComp.Round.Class.Settings.TwoRoundsRankingType)
                    {
                        case TwoRoundsRankingTypes.AggregatePenalties:
                            Runtime.Value = 0;
                            break;
                        case TwoRoundsRankingTypes.AggregatePenalties_AggregateRuntime:
                            Runtime.Value += roundComp.PreviousRoundCompetitor.Runtime.Value;
                            break;
                        case TwoRoundsRankingTypes.AggregatePenalties_FirstRoundRuntime:
                            Runtime.Value = roundComp.PreviousRoundCompetitor.Runtime.Value;
                            break;
                        case TwoRoundsRankingTypes.AggregatePenalties_SecondRoundRuntime:
                            Runtime.Value = roundComp.Runtime.Value;
                            break;
                        // Fastest takes the faster of the two runs.
                        case TwoRoundsRankingTypes.AggregateTotaltimes:
                            Runtime.Value = Math.Min(roundComp.Runtime.Value, roundComp.PreviousRoundCompetitor.Runtime.Value);
                            break;
                        default:
                            throw new NotSupportedException();
                    }
                }
                else if (roundComp.Round.Class.Settings.Type == ClassTypes.TwoPhase)
                {
                    switch (roundComp.Round.Class.Settings.TwoPhasesRankingType)
                    {
                        // The totals stay those of the second phase alone.
                        case TwoPhasesRankingTypes.SecondPhase_FirstPhase:
                            break;
                        case TwoPhasesRankingTypes.AggregatePenalties_SecondPhaseRuntime:
                            if (roundComp.PreviousRoundCompetitor != null)
                            {
                                TotalObstacleFaults += roundComp.PreviousRoundCompetitor.PointsOrFaults;
                                TotalTimeFaults += roundComp.PreviousRoundCompetitor.TimeExceedingFaults;
                                TotalPointsOrFaults += roundComp.PreviousRoundCompetitor.TotalPointsOrFaults;
                                TotalScore += roundComp.PreviousRoundCompetitor.TotalScore;
                            }
                            Runtime.Value = roundComp.Runtime.Value;
                            break;
                        default:
                            throw new NotSupportedException();
                    }
                }
            }
        }
        /// <summary>
        /// Class and team come from the first member, Rider and Horse are placeholders named after
        /// the team, and Bib 0 keeps BibString empty. Setting Members makes IsTeam true, while Rank
        /// and Runtime start empty for AddTeamRoundMembers and the team sorter to fill.
        /// </summary>
        public static ClassCompetitor CreateTeam(List<RoundCompetitor> members, string teamName)
        {
            ClassCompetitor classComp = new ClassCompetitor
            {
                Class = members.First().Round.Class,
                LatestRoundCompetitor = members.First(),
                Bib = 0
            };
            classComp.Rider = new Rider { Lastname = teamName };
            classComp.Horse = new Horse { Name = teamName };
            classComp.Members = members;
            classComp.Team = classComp.LatestRoundCompetitor.Team;
            classComp.JumpOffNr = classComp.LatestRoundCompetitor.JumpOffNr;
            classComp.Rank = new Rank();
            classComp.Runtime = new Time();
            return classComp;
        }
        /// <summary>
        /// Called once per round a team appears in, in round order. Every member is first marked as
        /// not counting, and the best ones are then counted back in.
        /// </summary>
        public void AddTeamRoundMembers(Round round, List<RoundCompetitor> roundMembers)
        {
            roundMembers.ForEach(m => { m.TeamCompetitor = this; m.CountInTeam = false; });
            // A team becomes valid once at least TeamMembersCount members are classified and
            // finished or already have faults. Nothing here resets the flag to false, and
            // JumpOffNr takes the index of the round that met the condition.
            if (roundMembers.Count(m => (m.IsFinished || m.PointsOrFaults > 0) && m.Status == RoundCompetitorStatus.Classified) >= round.Settings.TeamMembersCount)
            {
                IsValidTeam = true;
                JumpOffNr = round.RoundIndex;
            }
            // A jump-off restarts the totals, so team points and time come from the jump-off
            // alone; in other rounds points keep adding up.
            if (round.Settings.IsJumpOff)
            {
                TotalPointsOrFaults = 0;
                Runtime = new Time();
            }
            if (TeamRounds == null)
            {
                TeamRounds = new System.Collections.ObjectModel.ObservableCollection<TeamRound>();
            }
            TeamRound teamCompRoundComp = new TeamRound { Round = round, Status = this.IsValidTeam ? RoundCompetitorStatus.Classified : RoundCompetitorStatus.NotStarted };
            int teamMembersNr = 1;

            // Members are ordered by rank, then runtime with no runtime last, and only the first
            // TeamMembersCount count. Example with 3 counting and members ranked 2, 5, 9 and 12:
            // the first three add their points and runtime, and the one ranked 12 is dropped.
            foreach (RoundCompetitor roundComp in roundMembers.OrderBy(r => r.Rank.Value).ThenBy(r => r.Runtime?.Value ?? int.MaxValue).ToList())
            {
                LatestRoundCompetitor = roundComp;
                teamCompRoundComp.Members.Add(roundComp);
                if (teamMembersNr <= roundComp.Round.Settings.TeamMembersCount)
                {
                    roundComp.CountInTeam = true;
                    teamCompRoundComp.Runtime.Value += roundComp.Runtime.Value;
                    TotalPointsOrFaults += roundComp.TotalPointsOrFaults;
                    teamCompRoundComp.TotalPointsOrFaults += roundComp.TotalPointsOrFaults;
                }
                else
                {
                    roundComp.CountInTeam = false;
                }
                teamMembersNr++;
            }
            TeamRounds.Add(teamCompRoundComp);
            // Team score equals team points. Runtime becomes this round's summed team runtime,
            // replacing earlier rounds', and ValidRidersInCurrentRound likewise reflects only the
            // last round added.
            TotalScore = TotalPointsOrFaults;
            ValidRidersInCurrentRound = round == round.Class.SelectedRound && IsValidTeam;
            Runtime = teamCompRoundComp.Runtime;
        }

        public bool IsValidTeam { get; set; }
        public bool ValidRidersInCurrentRound { get; set; }
        public ObservableCollection<TeamRound> TeamRounds { get; set; }
        /// <summary>
        /// Create also copies Members from the round entry, so an individual entry counts as a team
        /// whenever that list is set.
        /// </summary>
        public bool IsTeam => Members != null;
        public override string ToString() => Name;
        /// <summary>
        /// Teams and Stafette classes show the team name; other entries show "Horse / Rider",
        /// followed by " (Team)" when a team is set.
        /// </summary>
        public string Name
        {
            get
            {
                if (IsTeam)
                {
                    return Team;
                }

                if (Class.Settings.Type == ClassTypes.Stafette)
                {
                    return Team;
                }
                return HorseName + " / " + RiderName + (!string.IsNullOrEmpty(Team) ? " (" + Team + ")" : "");
            }
        }
        /// <summary>
        /// These accessors return "" when no horse or rider is attached, instead of reading through
        /// a null reference.
        /// </summary>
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
        /// The star is shown only when ShowStarForSpecialRiders is true, and it is left out when
        /// there is no class.
        /// </summary>
        public string RiderLicenseStar
        {
            get
            {
                if (Rider == null || Class?.Settings.ShowStarForSpecialRiders != true)
                {
                    return "";
                }
                return Rider.LicenseStar;
            }
        }
        /// <summary>
        /// Zero or negative bibs, as on team entries, print as empty text.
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
        /// Precision comes from the latest round's class settings.
        /// </summary>
        public string RuntimeString
        {
            get
            {
                return Runtime.ToSecondsString(LatestRoundCompetitor.Round.Class.Settings.TimePrecision);
            }
        }
        public string TotalPointsOrFaultsString => TotalPointsOrFaults.ToString(LatestRoundCompetitor.Round.Class.Settings.PointsPrecisionFormat);
        /// <summary>
        /// Classified entries show the score in the class's points format. The listed statuses show
        /// a localized text looked up by the enum name, NotStarted shows nothing, and any other
        /// status throws.
        /// </summary>
        public string TotalString
        {
            get
            {
                switch (Status)
                {
                    case RoundCompetitorStatus.Classified:
                        return TotalScore.ToString(LatestRoundCompetitor.Round.Class.Settings.PointsPrecisionFormat);
                    case RoundCompetitorStatus.None:
                    case RoundCompetitorStatus.Withdrawn:
                    case RoundCompetitorStatus.Eliminated:
                    case RoundCompetitorStatus.Disqualified:
                    case RoundCompetitorStatus.Retired:
                        return Localization.GetText(Status.ToString());
                    case RoundCompetitorStatus.NotStarted:
                        return "";
                    default:
                        throw new NotSupportedException();
                }
            }
        }
        /// <summary>
        /// Rank 3 prints as "3.", while 0 and int.MaxValue print no number; the licence star is
        /// appended in every case.
        /// </summary>
        public string RankString
        {
            get
            {
                return (Rank.Value > 0 && Rank.Value < int.MaxValue ? Rank.Value + "." : "") + RiderLicenseStar;
            }
        }
        /// <summary>
        /// Table C sends the total score as seconds, while A and the points table send the runtime.
        /// Any other table throws.
        /// </summary>
        public Time RuntimeForExchange
        {
            get
            {
                switch (LatestRoundCompetitor.Round.Settings.Table)
                {
                    case Tables.TableA:
                    case Tables.Points:
                        return Runtime;
                    case Tables.TableC:
                        return Time.FromSeconds(TotalScore);
                    default:
                        throw new NotSupportedException();
                }
            }
        }
        /// <summary>
        /// Returns null when the round is null or this competitor has no entry for it.
        /// </summary>
        public RoundCompetitor GetRound(Round round)
        {
            if (round == null)
            {
                return null;
            }
            return RoundCompetitors.FirstOrDefault(r => r.Round == round);
        }
        public RoundCompetitor FirstRound => GetRound(this.Class.Rounds.FirstOrDefault());
        public RoundCompetitor FirstPhase => GetRound(this.Class.Rounds.FirstOrDefault(r => r.IsFirstPhase));
        public RoundCompetitor SecondPhase => GetRound(this.Class.Rounds.FirstOrDefault(r => r.IsSecondPhase));

        /// <summary>
        /// Faults and time are filled only for classified entries. The table C branch follows the
        /// given round's table, not that of LatestRoundCompetitor.
        /// </summary>
        internal Web.Exchange.ResultlistCompetitor ToInfosystem(Round round)
        {
            Web.Exchange.ResultlistCompetitor comp = new Web.Exchange.ResultlistCompetitor
            {
                Bib = BibString,
                HeadNr = HorseHeadNr,
                Rider = RiderNameForOutput,
                RiderCode = RiderCode,
                Nation = RiderNation,
                Horse = HorseName,
                HorseDescendant = HorseDescendant,
                Rank = RankString,
            };
            if (Status == RoundCompetitorStatus.Classified)
            {
                comp.Faults = TotalPointsOrFaultsString;
                if (round.Settings.Table == Tables.TableC)
                {
                    // Under table C, the total is shown in the time column only once released;
                    // until then, the raw runtime is shown in brackets.
                    if (LatestRoundCompetitor.IsTableCTotalReleased)
                    {
                        comp.Time = TotalString;
                    }
                    else
                    {
                        comp.Time = "(" + RuntimeString + ")";
                    }
                }
                else
                {
                    comp.Time = RuntimeString;
                }
            }
            else
            {
                comp.Faults = "";
                comp.Time = "";
            }
            comp.Total = TotalString;
            // JumpOffNr 0 is sent as an empty string.
            comp.JumpOffNr = JumpOffNr > 0 ? JumpOffNr.ToString() : "";
            if(LatestRoundCompetitor?.TeamCompetitor != null)
            {
                comp.TeamRank = LatestRoundCompetitor.TeamCompetitor.RankString;
            }
            // IsFinished marks the entry that has just ridden. That is the round's selected entry
            // once it has started, or, while no selected entry has started, the tournament's
            // previously selected entry if it has started.
            if (round.SelectedCompetitor == LatestRoundCompetitor && LatestRoundCompetitor.Status != RoundCompetitorStatus.NotStarted)
            {
                comp.IsFinished = true;
            }
            if (round.SelectedCompetitor == null || round.SelectedCompetitor.Status == RoundCompetitorStatus.NotStarted)
            {
                if (round.Class.Tournament.PreviousSelectedCompetitor == LatestRoundCompetitor && LatestRoundCompetitor.Status != RoundCompetitorStatus.NotStarted)
                {
                    comp.IsFinished = true;
                }
            }
            return comp;
        }

        /// <summary>
        /// Follows the same rules as ToInfosystem, but sends no rider code, horse descent or team
        /// rank, and fills rider and horse fields only when they are present.
        /// </summary>
        internal Web.Exchange.TeamResultlistCompetitor ToInfosystemTeam(Round round)
        {
            Web.Exchange.TeamResultlistCompetitor comp = new Web.Exchange.TeamResultlistCompetitor
            {
                Bib = BibString,
                HeadNr = Horse != null ? HorseHeadNr : "",
                Rider = Rider != null ? RiderName : "",
                Horse = Horse != null ? HorseName : "",
                Nation = Rider != null ? RiderNation : "",
                Rank = RankString,
            };
            if (Status == RoundCompetitorStatus.Classified)
            {
                comp.Faults = TotalPointsOrFaultsString;
                if (round.Settings.Table == Tables.TableC)
                {
                    if (LatestRoundCompetitor.IsTableCTotalReleased)
                    {
                        comp.Time = TotalString;
                    }
                    else
                    {
                        comp.Time = "(" + RuntimeString + ")";
                    }
                }
                else
                {
                    comp.Time = RuntimeString;
                }
            }
            else
            {
                comp.Faults = "";
                comp.Time = "";
            }
            comp.Total = TotalString;
            comp.JumpOffNr = JumpOffNr > 0 ? JumpOffNr.ToString() : "";
            if (round.SelectedCompetitor == LatestRoundCompetitor && LatestRoundCompetitor.Status != RoundCompetitorStatus.NotStarted)
            {
                comp.IsFinished = true;
            }
            if (round.SelectedCompetitor == null || round.SelectedCompetitor.Status == RoundCompetitorStatus.NotStarted)
            {
                if (round.Class.Tournament.PreviousSelectedCompetitor == LatestRoundCompetitor && LatestRoundCompetitor.Status != RoundCompetitorStatus.NotStarted)
                {
                    comp.IsFinished = true;
                }
            }
            return comp;
        }

        /// <summary>
        /// Copies per-round results into a class with the same number of rounds, matching rounds by
        /// position; a different count throws ArgumentOutOfRangeException. Rounds without an entry
        /// are skipped, and each copied entry gets Update.
        /// </summary>
        public void CopyTo(Class klasse)
        {
            if (klasse.Rounds.Count != this.Class.Rounds.Count)
            {
                throw new ArgumentOutOfRangeException();
            }
            for (int i = 0; i < this.Class.Rounds.Count; i++)
            {
                Round roundSource = this.Class.Rounds[i];
                Round roundTarget = klasse.Rounds[i];
                RoundCompetitor comp = GetRound(roundSource);
                if (comp != null)
                {
                    comp.CopyTo(roundTarget).Update();
                }
            }
        }
    }
}
