/*
 * Models one round of a show-jumping class: the round's settings, its entry lists, the selected
 * competitor and the ranking of results. Initialize ties a round into its class. It rebuilds
 * Startlist from OriginalStartlist, finds the round's index in Class.Rounds, links each entry to
 * the same horse in the previous and next rounds, and runs Update. CreateStartlist fills a later
 * round from the previous round's Resultlist through GetCandidatesForStartlist, which picks a
 * strategy by class type and settings. UpdateResultlist sorts and ranks the started entries and,
 * before a jump-off round, flags who qualifies for it; the ToInfosystem methods turn the lists
 * into exchange objects.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using evdaro;
using evdaro.Application;
using evdaro.Application.Entity;
using evdaro.Assorted;
using evdaro.Competition;
using ShowJumping.Exchange.Localization;
using ShowJumping.Web.Exchange;

namespace ShowJumping.Timing.Competition
{
	/// <summary>
	/// Persisted to the Rounds table. Properties marked NotMapped, such as the selection, the index
	/// and the round links, are not stored and are set at run time, the links by Initialize.
	/// </summary>
	[Table("Rounds")]
    public class Round : BindableBase
    {
	    private string _name = "";
	    private int _rideId;
	    private RoundSettings settings;
	    private RoundCompetitor selectedCompetitor;
	    public RoundCompetitor PreviousSelectedCompetitor;

	    public int Id { get; set; }

	    public RoundSettings Settings
	    {
		    get => settings;
		    set => settings = value;
	    }
	    public int RideId
	    {
		    get => _rideId;
		    set
		    {
			    _rideId = value;
			    OnPropertyChanged(nameof(RideId));
		    }
	    }

	    public int Position { get; set; }
	    public string Name
	    {
		    get => _name;
		    set
		    {
			    _name = value;
			    OnPropertyChanged(nameof(Name));
		    }
	    }

	    public Class Class { get; set; }

	    /// <summary>
	    /// Entries created for this round, one per rider; UpdateStartlist keeps it sorted by
	    /// StartPosition, and CreateStartlist clears and refills it.
	    /// </summary>
	    private ObservableCollection<RoundCompetitor> originalStartlist = new ObservableCollection<RoundCompetitor>();
	    public ObservableCollection<RoundCompetitor> OriginalStartlist
	    {
		    get => originalStartlist;
		    set
		    {
			    originalStartlist = value;
			    OnPropertyChanged(nameof(OriginalStartlist));
		    }
	    }

	    /// <summary>
	    /// The list the round works with: ranking, time allowed, export and clearing all read it.
	    /// Its setter is private, so only UpdateStartlist replaces it.
	    /// </summary>
	    private ObservableCollection<RoundCompetitor> startlist = new ObservableCollection<RoundCompetitor>();
	    public ObservableCollection<RoundCompetitor> Startlist
	    {
		    get => startlist;
		    private set
		    {
			    startlist = value;
			    OnPropertyChanged(nameof(Startlist));
		    }
	    }

	    /// <summary>
	    /// Within this class it is only ever replaced, by UpdateResultlist and Initialize, so each
	    /// change raises a notification with a new list instance.
	    /// </summary>
	    private List<RoundCompetitor> resultlist = new List<RoundCompetitor>();
	    public List<RoundCompetitor> Resultlist
	    {
		    get => resultlist;
		    set
		    {
			    resultlist = value;
			    OnPropertyChanged(nameof(Resultlist));
		    }
	    }

	    /// <summary>
	    /// Needs Class and Class.Tournament to be set. The tournament's previous selection moves
	    /// only when the value differs from the tournament's current one, so setting the same
	    /// competitor again keeps it, though staging and notifications still run.
	    /// IsCurrentCompetitor is raised on both the old and the new entry and on their class
	    /// entries, so both rows refresh in bound views; a null old or new value is skipped.
	    /// </summary>
	    [NotMapped]
	    public RoundCompetitor SelectedCompetitor
	    {
		    get => selectedCompetitor;
		    set
		    {
			    var previousSelectedCompetitor = selectedCompetitor;
			    if (Class.Tournament.currentSelectedCompetitor != value)
			    {
				    Class.Tournament.PreviousSelectedCompetitor = Class.Tournament.currentSelectedCompetitor;
			    }

			    Class.Tournament.currentSelectedCompetitor = value;
			    selectedCompetitor = value;
			    Class.Tournament.OnCompetitorStaged(selectedCompetitor);
			    OnPropertyChanged(nameof(SelectedCompetitor));
			    if (previousSelectedCompetitor != null)
			    {
				    previousSelectedCompetitor.OnPropertyChanged(nameof(RoundCompetitor.IsCurrentCompetitor));
				    previousSelectedCompetitor.ClassCompetitor?.OnPropertyChanged(nameof(ClassCompetitor.IsCurrentCompetitor));
			    }

			    if (value != null)
			    {
				    value.OnPropertyChanged(nameof(RoundCompetitor.IsCurrentCompetitor));
				    value.ClassCompetitor?.OnPropertyChanged(nameof(ClassCompetitor.IsCurrentCompetitor));
			    }
		    }
	    }

	    /// <summary>
	    /// Starts with fresh settings, a localized default name and empty lists; Class, index and
	    /// round links are filled in later.
	    /// </summary>
	    public Round()
	    {
		    settings = new RoundSettings();
		    Name = Localization.GetText("NewRound");
		    OriginalStartlist = new ObservableCollection<RoundCompetitor>();
	    }

	    /// <summary>
	    /// Falls back to the settings' text when the name is null or empty.
	    /// </summary>
	    public override string ToString()
	    {
		    if (!string.IsNullOrEmpty(Name))
		    {
			    return Name;
		    }

		    return Settings.ToString();
	    }

        /// <summary>
        /// Build a list of competitors who should start in the given round based on the start order and advancement selected in the round settings
        /// </summary>
        /// <param name="resultlist"></param>
        /// <returns></returns>
        public List<RoundCompetitor> GetCandidatesForStartlist(List<RoundCompetitor> resultlist)
        {
	        // Returns null for a first round; CreateStartlist and UpdateResultlist take null to
	        // mean there is nothing to build or flag. The checks run in this order, so a groups
	        // class never reaches the jump-off or team rules, and resultlist is ignored by the
	        // groups and two-round jump-off strategies.
	        var previousRound = PreviousRound;
	        if (previousRound == null)
	        {
		        return null;
	        }

            if (previousRound.Class.Settings.Type == ClassTypes.CompetitionInGroups)
            {
                return GetCandidatesForCompetitionInGroups(previousRound);
            }

            if (IsTwoRoundsAndIsJumpOff)
            {
                return GetCandidatesForJumpOffInTwoRounds();
            }

            if (previousRound.Class.Settings.Type == ClassTypes.Team)
            {
                return GetCandidatesForTeam(resultlist, previousRound);
            }

            return GetCandidatesRegularRound(resultlist);
        }

        /// <summary>
        /// Works in two steps: it first orders the previous round's entries by StartingOrder, then
        /// filters or cuts that order by AdvancementFromPreviousRound. resultlist must be ranked
        /// best first, since the leader lookup and the Take calls rely on its order.
        /// </summary>
        private List<RoundCompetitor> GetCandidatesRegularRound(List<RoundCompetitor> resultlist)
        {
            List<RoundCompetitor> previousOrderList;
            switch (Settings.StartingOrder)
            {
                case StartingOrders.Same:
	                previousOrderList = new List<RoundCompetitor>(PreviousRound.Startlist);
                    break;
                // InverseResult keeps the result order as given, best first; Result reverses it,
                // so the best-placed entry comes last.
                case StartingOrders.InverseResult:
                    previousOrderList = new List<RoundCompetitor>(resultlist);
                    break;
                case StartingOrders.Result:
                    previousOrderList = new List<RoundCompetitor>(resultlist);
                    previousOrderList.Reverse();
                    break;
                default:
                    throw new NotImplementedException();
            }

            List<RoundCompetitor> candidateList;
            switch (Settings.AdvancementFromPreviousRound)
            {
                case Advancements.TiedForFirstPlace:
                    // A ToJumpOffOverride admits an entry whatever its rank or status.
                    candidateList = previousOrderList.Where(c => (c.Status == RoundCompetitorStatus.Classified && c.Rank.Value == 1) || c.ToJumpOffOverride).ToList();
                    break;

                case Advancements.SamePenaltiesAsLeader:
                    // The leader is the classified rank-1 entry; every classified entry with the
                    // same TotalScore and a positive rank joins, plus overrides. Without a
                    // classified leader only overridden entries advance.
                    var leader = resultlist.FirstOrDefault(c => c.Status == RoundCompetitorStatus.Classified && c.Rank.Value == 1);
                    if (leader != null)
                    {
                        var leaderScore = leader.TotalScore;
                        candidateList = previousOrderList.Where(c => (c.Status == RoundCompetitorStatus.Classified && c.TotalScore == leaderScore && c.Rank.Value > 0) || c.ToJumpOffOverride).ToList();
                    }
                    else
                    {
                        candidateList = previousOrderList.Where(c => c.ToJumpOffOverride).ToList();
                    }
                    break;

                case Advancements.TopX:
                    if (Settings.StartingOrder == StartingOrders.Result)
                    {
                        // With results A, B, C, D and AdvancementCount 2, the Result order is D,
                        // C, B, A; reversing back gives A, B, C, D, Take gives A, B, and the final
                        // reverse starts B before A, so the best qualifier goes last.
                        previousOrderList.Reverse();
                        candidateList = previousOrderList.Take(Settings.AdvancementCount).ToList();
                        candidateList.Reverse();
                    }
                    else if (Settings.StartingOrder == StartingOrders.InverseResult)
                    {
                        // The inverse order already starts with the best, so the first
                        // AdvancementCount entries are taken as they stand.
                        candidateList = previousOrderList.Take(Settings.AdvancementCount).ToList();
                    }
                    else if (Settings.StartingOrder == StartingOrders.Same)
                    {
                        // Picks the best AdvancementCount by result, then restores their previous
                        // start positions.
                        candidateList = resultlist.Take(Settings.AdvancementCount).OrderBy(c => c.StartPosition).ToList();
                    }
                    else
                    {
	                    throw new ArgumentOutOfRangeException();
                    }

                    break;

                case Advancements.AllValidFinishers:
                    // Runtime must be positive, so a classified entry without a recorded time does
                    // not advance.
                    candidateList = previousOrderList.Where(c => c.Status == RoundCompetitorStatus.Classified && c.Runtime.Value > 0).ToList();
                    break;

                case Advancements.All:
                    // Copies the whole ordered list, including entries that did not finish.
                    candidateList = previousOrderList.ToList();
                    break;

                default:
                    throw new NotImplementedException();
            }

	        return candidateList;
        }

        /// <summary>
        /// Mirrors the regular strategy at team level: it orders and filters the class's team
        /// result list, optionally re-sorts tied teams, then interleaves the members of the chosen
        /// teams into one rider start list. Teams come from PreviousRound.Class.TeamResultlist,
        /// while the leader for SamePenaltiesAsLeader is looked up in the rider resultlist passed
        /// in.
        /// </summary>
        private List<RoundCompetitor> GetCandidatesForTeam(List<RoundCompetitor> resultlist, Round previousRound)
        {
            List<ClassCompetitor> previousOrderList;
            switch (Settings.StartingOrder)
            {
                case StartingOrders.Same:
                    previousOrderList = new List<ClassCompetitor>(PreviousRound.Class.TeamResultlist.OrderBy(t => t.LatestRoundCompetitor.StartPosition));
                    break;
                case StartingOrders.InverseResult:
                    previousOrderList = new List<ClassCompetitor>(PreviousRound.Class.TeamResultlist);
                    break;
                case StartingOrders.Result:
                    previousOrderList = new List<ClassCompetitor>(PreviousRound.Class.TeamResultlist);
                    previousOrderList.Reverse();
                    break;
                default:
                    throw new NotImplementedException();
            }

            List<ClassCompetitor> candidateList;
            switch (Settings.AdvancementFromPreviousRound)
            {
                case Advancements.TiedForFirstPlace:
                    // Overrides are read from each team's latest round entry, not from the team
                    // itself.
                    candidateList = previousOrderList.Where(c => c.Status == RoundCompetitorStatus.Classified && c.Rank.Value == 1 || c.LatestRoundCompetitor.ToJumpOffOverride).ToList();
                    break;

                case Advancements.SamePenaltiesAsLeader:
                    var leader = resultlist.FirstOrDefault(c => c.Status == RoundCompetitorStatus.Classified && c.Rank.Value == 1);
                    if (leader != null)
                    {
                        var leaderScore = leader.TotalScore;
                        candidateList = previousOrderList.Where(c => c.Status == RoundCompetitorStatus.Classified && c.TotalScore == leaderScore && c.Rank.Value > 0 || c.LatestRoundCompetitor.ToJumpOffOverride).ToList();
                    }
                    else
                    {
                        candidateList = previousOrderList.Where(c => c.LatestRoundCompetitor.ToJumpOffOverride).ToList();
                    }
                    break;

                case Advancements.TopX:
                    if (Settings.StartingOrder == StartingOrders.Result)
                    {
                        // Same reversal trick as for riders: among the qualifying teams the best
                        // one starts last.
                        previousOrderList.Reverse();
                        candidateList = previousOrderList.Take(Settings.AdvancementCount).ToList();
                        candidateList.Reverse();
                    }
                    else if (Settings.StartingOrder == StartingOrders.InverseResult)
                    {
                        candidateList = previousOrderList.Take(Settings.AdvancementCount).ToList();
                    }
                    else if (Settings.StartingOrder == StartingOrders.Same)
                    {
                        // Qualifying teams are chosen by ranking, then put back into their latest
                        // start positions.
                        candidateList = PreviousRound.Class.TeamResultlist.Take(Settings.AdvancementCount).OrderBy(t => t.LatestRoundCompetitor.StartPosition).ToList();
                    }
                    else
                    {
	                    throw new ArgumentOutOfRangeException();
                    }

                    break;

                case Advancements.AllValidFinishers:
                    candidateList = previousOrderList.Where(c => c.Status == RoundCompetitorStatus.Classified && c.Runtime.Value > 0).ToList();
                    break;

                case Advancements.All:
                    candidateList = previousOrderList.ToList();
                    break;

                default:
                    throw new NotImplementedException();
            }

            switch (Settings.StartingOrderForTiedPlacesInPreviousRound)
            {
                // Unchanged keeps the order produced by the starting order rule above.
                case StartingOrderForTiedPlacesInPreviousRounds.Unchanged: // Keep what we already have
                    break;
                case StartingOrderForTiedPlacesInPreviousRounds.SameOrderAsPreviousRound:
                    var listSorter = new ClassTeamStartlistSorter(Class);
                    // The comparer orders teams of equal rank only, so each rank is sorted on its own and
                    // the ranks keep the order chosen above.
                    candidateList = candidateList.GroupBy(t => t.Rank.Value).SelectMany(g => g.OrderBy(t => t, listSorter)).ToList();
                    break;
                default:
                    throw new NotImplementedException();
            }

            //
            // Finally, assemble the resulting start list step by step (first competitor from each team, second, third etc)
            //
            var startlist = new List<RoundCompetitor>();
            // Maps each chosen team to its members in the previous round's team round, sorted by
            // start position. A team listed twice among the candidates would make Add throw, and
            // the lookup needs previousRound.RoundIndex to be set.
            var teamMembers = new Dictionary<ClassCompetitor, List<RoundCompetitor>>();
            foreach (var cand in candidateList)
            {
                teamMembers.Add(cand, cand.TeamRounds[previousRound.RoundIndex].Members.OrderBy(m => m.StartPosition).ToList());
            }

            //
            // Pad out the teams to the longest team with empty entries
            //
            var longestTeam = teamMembers.Count == 0 ? 0 : teamMembers.Max((KeyValuePair<ClassCompetitor, List<RoundCompetitor>> t) => t.Value.Count);
            // Padding goes at the front, so smaller teams sit out the first passes and their last
            // rider lines up with the last riders of the full teams. With team A of three and team
            // B of two, B becomes [empty, b1, b2], and the passes give a1, then a2 and b1, then a3
            // and b2.
            foreach (var pair in teamMembers)
            {
                while (pair.Value.Count < longestTeam)
                {
	                pair.Value.Insert(0, null);
                }
            }

            //
            // Assemble final list
            //
            while (teamMembers.Any(p => p.Value.Any()))
            {
                // Each pass removes one slot from every team; padding slots and members whose
                // status is None are dropped rather than started. All lists are equally long after
                // padding, so they empty on the same pass and RemoveAt never meets an empty list.
                foreach (var pair in teamMembers)
                {
                    var firstMember = pair.Value.FirstOrDefault();
                    if (firstMember != null && firstMember.Status != RoundCompetitorStatus.None)
                    {
                        startlist.Add(firstMember);
                    }
                    pair.Value.RemoveAt(0);
                }
            }

            return startlist;
        }

        /// <summary>
        /// Admits each classified entry of the previous round whose faults there plus those of its
        /// linked earlier entry add up to zero, keeping the previous start order; a missing earlier
        /// entry counts as zero.
        /// </summary>
        private List<RoundCompetitor> GetCandidatesForJumpOffInTwoRounds()
        {
            var candidateList = PreviousRound.Startlist.Where(c =>
                    (c.TotalPointsOrFaults + (c.PreviousRoundCompetitor != null ? c.PreviousRoundCompetitor.TotalPointsOrFaults : 0)) == 0 && c.Status == RoundCompetitorStatus.Classified)
                    .ToList();
            return candidateList;
        }

        /// <summary>
        /// Takes every rank-1 entry of the previous round, then adds up to
        /// AdvancementLuckyLosersCount others, one per pass. A lucky loser is the classified
        /// non-qualifier with the fewest points or faults, ties broken by the shorter runtime;
        /// among entries still equal the first in Resultlist wins. A pass with nobody left adds
        /// nothing.
        /// </summary>
        private List<RoundCompetitor> GetCandidatesForCompetitionInGroups(Round previousRound)
        {
            var candidateList = previousRound.Startlist.Where(r => r.Rank.Value == 1).ToList();
            for (var i = 0; i < Settings.AdvancementLuckyLosersCount; i++)
            {
                RoundCompetitor bestLoser = null;
                foreach (var comp in previousRound.Resultlist)
                {
                    if (comp.Status == RoundCompetitorStatus.Classified && !candidateList.Contains(comp))
                    {
                        if (bestLoser == null)
                        {
                            bestLoser = comp;
                        }

                        if (bestLoser.TotalPointsOrFaults > comp.TotalPointsOrFaults ||
                            (bestLoser.TotalPointsOrFaults == comp.TotalPointsOrFaults && bestLoser.Runtime.Value > comp.Runtime.Value))
                        {
                            bestLoser = comp;
                        }
                    }
                }

                if (bestLoser != null)
                {
                    candidateList.Add(bestLoser);
                }
            }
            return candidateList;
        }

        /// <summary>
        /// Copies the round's layout without competitors, Id, Class or round links; the settings go
        /// through their own Copy.
        /// </summary>
        internal Round GetStructureCopy()
        {
            var round = new Round
            {
                Settings = Settings.Copy(),
                Name = Name,
                Position = Position,
                RideId = RideId,
                RoundIndex = RoundIndex
            };
            return round;
        }

        public TeamResultlist ToInfosystemTeamResultlist()
        {
            // Entries is always a list, empty when the class has no team results; each team
            // converts itself relative to this round.
            TeamResultlist results = new TeamResultlist();
            results.Round = Name;

            if (Class.TeamResultlist != null && Class.TeamResultlist.Count > 0)
            {
                results.Entries = new List<TeamResultlistCompetitor>(Class.TeamResultlist.Select(c => c.ToInfosystemTeam(this)));
            }
            else
            {
	            results.Entries = new List<TeamResultlistCompetitor>();
            }
            return results;
        }

        #region Startlist

        /// <summary>
        /// Create the actual startlist of a round based on the round settings
        /// </summary>
        /// <param name="reassignBibs">Whether the starting bib numbers should be reset of created anew</param>
        public void CreateStartlist(bool reassignBibs)
        {
	        // Rebuilds the entries from scratch. Nothing happens for a first round or when no
	        // candidates come back; otherwise OriginalStartlist is cleared before the candidates
	        // are added. Stafette candidates are split into their members so each rider gets an
	        // entry, then UpdateStartlist builds the working list and the database context saves
	        // the new rows.
	        if (PreviousRound == null)
		        return;

            List<RoundCompetitor> candidateList = GetCandidatesForStartlist(PreviousRound.Resultlist);

            if (candidateList == null)
	            return;

            OriginalStartlist.Clear();
            foreach (var c in candidateList)
            {
                if (c.Type == RoundCompetitorTypes.Stafette)
                {
                    foreach (var member in c.Members)
                    {
                        CreateStartlistCompetitor(member, reassignBibs);
                    }
                }
                else
                {
                    CreateStartlistCompetitor(c, reassignBibs);
                }
            }

            UpdateStartlist();

            var c2 = (DatabaseContext.CurrentDatabaseContext as DatabaseContext);
            c2.SaveChanges();
            OnPropertyChanged(nameof(Startlist));
        }

        public RoundCompetitor CreateStartlistCompetitor(RoundCompetitor previousRoundComp, bool reassignBibs)
        {
            // Start positions are 1-based and follow the order of calls, because each new entry
            // takes the list's count after being added. With reassignBibs the bib equals that
            // position: the third entry gets position 3 and bib 3.
            RoundCompetitor comp = RoundCompetitor.CreateFromPreviousRound(previousRoundComp, this);
            OriginalStartlist.Add(comp);
            comp.StartPosition = OriginalStartlist.Count;
            if (reassignBibs)
            {
                comp.Bib = comp.StartPosition;
            }
            return comp;
        }

        #endregion

        /// <summary>
        /// Zero-based position in Class.Rounds, set by Initialize; the read-only phase properties
        /// and the team member lookup depend on it.
        /// </summary>
        [NotMapped]
		public int RoundIndex { get; set; }
		/// <summary>
		/// Null for the first round; NextRound is null for the last.
		/// </summary>
		[NotMapped]
		public Round PreviousRound { get; set; }
		[NotMapped]
		public Round NextRound { get; set; }

        #region Result

        /// <summary>
        /// Does nothing until the round belongs to a class. With announce the whole class is
        /// updated too; the tournament is told about this round in either case.
        /// </summary>
        public void Update(bool announce)
        {
			if (Class == null)
			{
				return;
			}

            UpdateResultlist();
            if (announce)
            {
                Class.Update(announce);
            }

            Class.Tournament.OnRoundUpdated(this);
        }

        public void UpdateResultlist()
        {
			// Every entry's rank is reset to int.MaxValue first, so entries left out below (not
			// started or out of competition) keep that value instead of a stale rank.
			var sorter = new RoundSorter();

			foreach (RoundCompetitor comp in Startlist)
			{
				comp.Rank.Value = int.MaxValue;
				comp.IsQualifiedForNextRoundAndNextRoundIsJumpOff = false;
				comp.IsQualifiedForNextRoundAndNextRoundIsMedalJumpOff = false;
			}

			// When the tournament setting is on, time allowed is recomputed from the current best
			// time on every update, before sorting.
			if (Class.Tournament.Settings.AutomaticTimeAllowedBasedOnBestTime == true)
			{
				CalculateAutomaticTimeAutomatically();
			}

            var resultlist = new List<RoundCompetitor>(Startlist.Where(c => c.Status != RoundCompetitorStatus.NotStarted && !c.OutOfCompetition));
            resultlist.Sort(sorter);
            // Ranks from 1 are assigned here because the jump-off candidate rules below read
            // Rank.Value.
            sorter.AssignRanks(resultlist, 1);

            // Team classes skip the qualification flags and the second ranking.
            if (Class.Settings.Type != ClassTypes.Team)
            {
                Round nextRound = NextRound;
                if (nextRound != null && nextRound.Settings.IsJumpOff)
                {
                    // The next round judges qualification from this fresh list. Qualifiers are
                    // matched by horse, so an entry counts as qualified when any candidate has the
                    // same Horse; the medal flag also needs the next round's JumpOffIsMedalJumpOff
                    // setting.
                    var nextRoundCandidateList = nextRound.GetCandidatesForStartlist(resultlist);
                    if (nextRoundCandidateList != null)
                    {
                        resultlist.ForEach(resultlistComp => resultlistComp.IsQualifiedForNextRoundAndNextRoundIsJumpOff = nextRoundCandidateList.FirstOrDefault(candidate => candidate.Horse == resultlistComp.Horse) != null);
                        resultlist.ForEach(resultlistComp => resultlistComp.IsQualifiedForNextRoundAndNextRoundIsMedalJumpOff = resultlistComp.IsQualifiedForNextRoundAndNextRoundIsJumpOff && nextRound.Settings.JumpOffIsMedalJumpOff);
                    }
                }

                // Sorted and ranked again after the qualification flags are set.
                resultlist.Sort(sorter);
                sorter.AssignRanks(resultlist, 1);
            }

            // A copy is published, so the local list and Resultlist are separate instances.
            Resultlist = new List<RoundCompetitor>(resultlist);
        }

        /// <summary>
        /// Time allowed is the best positive runtime among classified entries plus a percentage,
        /// default 20, then rounded with the tournament's rounding and precision settings. A best
        /// runtime value of 600000 with 20 percent gives 600000 * 120 / 100 = 720000 before
        /// rounding. With no such entry the limit is reset to an empty Time.
        /// </summary>
        private void CalculateAutomaticTimeAutomatically()
        {
            var rounding = Class.Tournament.Settings.AutomaticTimeAllowedRounding.GetValueOrDefault();
            var precision = Class.Tournament.Settings.AutomaticTimeAllowedPrecision.GetValueOrDefault();
            var percentage = Class.Tournament.Settings.AutomaticTimeAllowedPercentage ?? 20;
            var bestTime = Startlist.Where(s => s.Status == RoundCompetitorStatus.Classified && s.Runtime.Value > 0).OrderBy(s => s.Runtime.Value).FirstOrDefault();
            if (bestTime != null)
            {
                var percentageTime = bestTime.Runtime.Value * (100 + percentage) / 100;
                var timeAllowed = new Time(percentageTime, Precision.p1_10000);
                timeAllowed.Round(rounding, precision);
                Settings.TimeAllowed = timeAllowed;
            }
            else
            {
                Settings.TimeAllowed = new Time();
            }
        }

        #endregion
        /// <summary>
        /// Must run after the round is in Class.Rounds. Links to neighbouring rounds match by Horse
        /// against whatever those rounds' Startlist holds at this point, so a neighbour with an
        /// empty Startlist yields null links. Resultlist is seeded with the unsorted start list
        /// before Update ranks it.
        /// </summary>
        public void Initialize()
	    {
		    UpdateStartlist();
		    Resultlist = new List<RoundCompetitor>(Startlist);

            RoundIndex = Class.Rounds.IndexOf(this);

		    PreviousRound = RoundIndex > 0 ? Class.Rounds[RoundIndex - 1] : null;
		    if (PreviousRound != null)
		    {
			    foreach (var currentComp in Startlist)
			    {
				    currentComp.PreviousRoundCompetitor = PreviousRound.Startlist.FirstOrDefault(c => c.Horse == currentComp.Horse);
			    }
		    }

		    NextRound = RoundIndex < Class.Rounds.Count - 1 ? Class.Rounds[RoundIndex + 1] : null;
		    if (NextRound != null)
		    {
			    foreach (var currentComp in Startlist)
			    {
				    currentComp.NextRoundCompetitor = NextRound.Startlist.FirstOrDefault(c => c.Horse == currentComp.Horse);
			    }
		    }

		    foreach (var startlistComp in Startlist)
		    {
			    // Obstacles are set up for each entry before the first Update.
			    startlistComp.InitializeObstacles();
		    }

		    Update(true);
	    }
        #region Data
        /// <summary>
        /// OriginalStartlist is re-sorted by StartPosition on every call. Other classes copy it
        /// into Startlist; Stafette classes instead keep the current Startlist, sorted, and append
        /// one combined entry per non-empty Team value not yet present, also adding it to the
        /// database context.
        /// </summary>
        public void UpdateStartlist()
        {
            OriginalStartlist = new ObservableCollection<RoundCompetitor>(OriginalStartlist.OrderBy(c => c.StartPosition));

            if (Class.Settings.Type == ClassTypes.Stafette)
            {
	            var staffetteCompetitorGroups = OriginalStartlist.Where(c => !string.IsNullOrEmpty(c.Team)).GroupBy(c => c.Team).ToList();

	            if (Startlist == null)
	            {
		            Startlist = new ObservableCollection<RoundCompetitor>();
	            }
	            Startlist = new ObservableCollection<RoundCompetitor>(Startlist.OrderBy(s => s.StartPosition));

	            foreach (var members in staffetteCompetitorGroups)
	            {
		            var newStafCompetitor = RoundCompetitor.CreateStafette(members.ToList(), members.Key, this);
		            // An existing combined entry is recognized by a rider Lastname equal to the
		            // team key; a new one takes the next start position, the count after adding.
		            if (Startlist.FirstOrDefault(s => s.Rider.Lastname == members.Key) == null)
		            {
			            Startlist.Add(newStafCompetitor);
			            (DatabaseContext.CurrentDatabaseContext as DatabaseContext).RoundCompetiors.Add(newStafCompetitor);
			            newStafCompetitor.StartPosition = Startlist.Count;
		            }
	            }
            }
            else
            {
	            Startlist = new ObservableCollection<RoundCompetitor>(OriginalStartlist);
            }
        }
        #endregion

        #region Read-only properties

        /// <summary>
        /// RoundIndex is zero-based, so index 1 is the second round or phase.
        /// </summary>
        public bool IsSecondRoundOrPhase => (Class.Settings.Type == ClassTypes.TwoRounds || Class.Settings.Type == ClassTypes.TwoPhase) && RoundIndex == 1;
	    public bool IsFirstPhase => Class.Settings.Type == ClassTypes.TwoPhase && RoundIndex == 0;
	    public bool IsSecondPhase => Class.Settings.Type == ClassTypes.TwoPhase && RoundIndex == 1;
	    public bool IsAmericanStyleJumpOff => Settings.IsAmericanStyleJumpOff && RoundIndex == 1;
	    public bool IsSecondRoundOrPhaseOrAmericanStyleJumpOff => IsSecondRoundOrPhase || Settings.IsAmericanStyleJumpOff && RoundIndex == 1;
	    public bool IsTwoRoundsAndIsJumpOff => Class.Settings.Type == ClassTypes.TwoRounds && Settings.IsJumpOff;

	    #endregion
	    #region Exchange
	    internal Startlist ToStartlistInfosystem()
	    {
		    var startlist = new Startlist
		    {
			    Round = Name,
			    Entries = new List<StartlistCompetitor>(Startlist.Select(c => c.ToInfosystemStartlist(this)))
		    };

		    return startlist;
	    }

	    /// <summary>
	    /// Only entries still NotStarted, in start list order.
	    /// </summary>
	    public Startlist ToInfosystemRidersToGo()
        {
            var ridersToGo = new Startlist
            {
	            Round = Name,
	            Entries = Startlist.Where(c => c.Status == RoundCompetitorStatus.NotStarted).Select(c => c.ToInfosystemStartlist(this)).ToList()
            };

            return ridersToGo;
        }

        public Resultlist ToInfosystemResultlist()
	    {
		    var results = new Resultlist();
		    results.Round = Name;
		    // Entries come from the class result list, not this round's Resultlist, converted
		    // relative to this round.
		    results.Entries = Class.Resultlist.Select(c => c.ToInfosystem(this)).ToList();

		    if (Class.Settings.Type == ClassTypes.TwoPhase && RoundIndex == 0)
		    {
			    // if second phase hasn't started yet, skip showing the first phase results if the competitor goes straight to second phase
			    var selectedCompetitor = SelectedCompetitor;
			    if (selectedCompetitor != null && selectedCompetitor.CurrentPhase == Phases.Finished && selectedCompetitor.PointsOrFaults == 0)
			    {
				    // Removal matches on the bib text, so every entry carrying that bib is
				    // dropped.
				    results.Entries.RemoveAll(c => c.Bib == selectedCompetitor.BibString);
			    }
		    }

		    return results;
	    }
	    #endregion

	    #region Utility
	    /// <summary>
	    /// Only entries in Startlist are cleared; ranks and Resultlist are not recomputed here.
	    /// </summary>
	    public void ClearResults()
        {
            foreach (var comp in Startlist)
            {
                comp.ClearResults();
            }
        }

        /// <summary>
        /// Each entry fills in its own results; no ranking happens here.
        /// </summary>
        public void DummyResults()
        {
	        foreach (var comp in Startlist)
            {
                comp.DummyResults();
            }
        }
        #endregion
    }
}
