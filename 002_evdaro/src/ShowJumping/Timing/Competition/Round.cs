/*
 * Models one round of a show jumping class: its settings, its start list and its ranked result
 * list. The start list is built from the previous round, whose entries are filtered by the
 * advancement rule and ordered by the starting-order rule. Teams are expanded into their members,
 * and relay entries are added for members that share a team name. UpdateResultlist ranks the
 * finished competitors and uses the next round's candidate rules to flag who would reach a
 * jump-off. The selected competitor is mirrored into Class.Tournament. Initialize sets RoundIndex,
 * PreviousRound and NextRound, which the candidate and start-list methods rely on.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using evdaro.Application;
using evdaro.Assorted;
using evdaro.Competition;
using evdaro.Competition.Entities;
using ShowJumping.Exchange.Localization;
using ShowJumping.Web.Exchange;
using Startlist = ShowJumping.Web.Exchange.Startlist;
using StartlistCompetitor = ShowJumping.Web.Exchange.StartlistCompetitor;

namespace ShowJumping.Timing.Competition
{
    /// <summary>
    /// Mapped to the "Rounds" table through the data annotations; the members marked NotMapped are
    /// runtime state only.
    /// </summary>
    [Table("Rounds")]
    public class Round : BindableBase
    {
        public int Id { get; set; }
        public RoundSettings Settings { get; set; }
        private int _rideId;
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

        private string _name = "";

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
        /// The stored entries of the round. UpdateStartlist re-sorts them by StartPosition and
        /// derives Startlist from them.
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

        private ObservableCollection<RoundCompetitor> startlist = new ObservableCollection<RoundCompetitor>();
        /// <summary>
        /// Only UpdateStartlist replaces this collection. For relay classes it holds the team
        /// entries built from OriginalStartlist rather than a copy of it.
        /// </summary>
        public ObservableCollection<RoundCompetitor> Startlist
        {
            get => startlist;
            private set
            {
                startlist = value;
                OnPropertyChanged(nameof(Startlist));
            }
        }

        private List<RoundCompetitor> resultlist = new List<RoundCompetitor>();

        /// <summary>
        /// The ranked entries from UpdateResultlist. Entries still to start and entries out of
        /// competition are excluded. Initialize seeds it with a plain copy of Startlist before the
        /// first ranking.
        /// </summary>
        public List<RoundCompetitor> Resultlist
        {
            get => resultlist;
            set
            {
                resultlist = value;
                OnPropertyChanged(nameof(Resultlist));
            }
        }

        private RoundCompetitor selectedCompetitor;

        [NotMapped]
        public RoundCompetitor SelectedCompetitor
        {
            get => selectedCompetitor;
            set
            {
                // Captured before the field changes, so both the old and the new selection can
                // refresh IsCurrentCompetitor afterwards.
                var previousCompetitor = selectedCompetitor;
                // The tournament's previous selection moves only on a real change, so selecting
                // the same competitor again keeps the earlier previous one.
                if (Class.Tournament.currentSelectedCompetitor != value)
                    Class.Tournament.PreviousSelectedCompetitor = Class.Tournament.currentSelectedCompetitor;

                Class.Tournament.currentSelectedCompetitor = value;
                selectedCompetitor = value;
                Class.Tournament.OnCompetitorStaged(selectedCompetitor);
                OnPropertyChanged(nameof(SelectedCompetitor));

                // Both the old and the new competitor raise IsCurrentCompetitor on the round entry
                // and on the class entry, so bindings on either switch over together.
                if (previousCompetitor != null)
                {
                    previousCompetitor.OnPropertyChanged(nameof(RoundCompetitor.IsCurrentCompetitor));
                    previousCompetitor.ClassCompetitor?.OnPropertyChanged(nameof(ClassCompetitor.IsCurrentCompetitor));
                }

                if (value != null)
                {
                    value.OnPropertyChanged(nameof(RoundCompetitor.IsCurrentCompetitor));
                    value.ClassCompetitor?.OnPropertyChanged(nameof(ClassCompetitor.IsCurrentCompetitor));
                }
            }
        }

        public RoundCompetitor PreviousSelectedCompetitor;

        /// <summary>
        /// Starts with default settings and a localized default name. Startlist and Resultlist come
        /// from the field initializers as empty collections.
        /// </summary>
        public Round()
        {
            Settings = new RoundSettings();
            Name = Localization.GetText("NewRound");
            OriginalStartlist = new ObservableCollection<RoundCompetitor>();
        }

        /// <summary>
        /// Falls back to the settings' own text when the name is null or empty.
        /// </summary>
        public override string ToString()
        {
            if (!string.IsNullOrEmpty(Name))
                return Name;
            return Settings.ToString();
        }

        /// <summary>
        /// Returns null for the first round, and callers then leave their start list alone. The
        /// class type is checked in this order: group competition first, then the jump-off of a
        /// two-round class, then team, then the regular rules. The resultlist parameter is the
        /// previous round's ranking; UpdateResultlist passes its freshly sorted list here to
        /// preview qualification.
        /// </summary>
        public List<RoundCompetitor> GetCandidatesForStartlist(List<RoundCompetitor> resultlist)
        {
            var previousRound = PreviousRound;
            if (previousRound == null) //first Round
                return null;

            if (previousRound.Class.Settings.Type == ClassTypes.CompetitionInGroups)
                return GetCandidatesForCompetitionInGroups(previousRound);

            if (IsTwoRoundsAndIsJumpOff)
                return GetCandidatesForJumpOffInTwoRounds();

            if (previousRound.Class.Settings.Type == ClassTypes.Team)
                return GetCandidatesForTeam(resultlist, previousRound);

            return GetCandidatesRegularRound(resultlist);
        }

        /// <summary>
        /// Works in two steps. First the previous round is put in the configured starting order,
        /// then the advancement rule filters or cuts that ordered list, so the result keeps the
        /// chosen order.
        /// </summary>
        private List<RoundCompetitor> GetCandidatesRegularRound(List<RoundCompetitor> resultlist)
        {
            List<RoundCompetitor> ordered;
            switch (Settings.StartingOrder)
            {
                case StartingOrders.PreviousStartingOrder:
                    // Previous starting order uses the previous round's Startlist, which can
                    // include entries still to start. Both ranking orders use the resultlist
                    // passed in.
                    ordered = new List<RoundCompetitor>(PreviousRound.Startlist);
                    break;
                case StartingOrders.PreviousRanking:
                    ordered = new List<RoundCompetitor>(resultlist);
                    break;
                case StartingOrders.ReversePreviousRanking:
                    ordered = new List<RoundCompetitor>(resultlist);
                    ordered.Reverse();
                    break;
                default:
                    throw new NotImplementedException();
            }

            List<RoundCompetitor> candidates;

            switch (Settings.AdvancementFromPreviousRound)
            {
                // && binds tighter than ||, so an entry with ToJumpOffOverride set advances
                // whatever its status or rank.
                case Advancements.QualifiedAndLeader:
                    candidates = ordered.Where(c => c.Status == RoundCompetitorStatus.Ok && c.Rank.Value == 1
                                                    || c.ToJumpOffOverride).ToList();
                    break;
                case Advancements.QualifiedWithLeaderScore:
                {
                    // The leader is the first Ok entry ranked 1. Every Ok entry with a positive
                    // rank and the same TotalScore joins it, and overrides are added as well.
                    var leader = resultlist.FirstOrDefault(c => c.Status == RoundCompetitorStatus.Ok && c.Rank.Value == 1);
                    if (leader != null)
                    {
                        var leaderScore = leader.TotalScore;
                        candidates = ordered.Where(c => c.Status == RoundCompetitorStatus.Ok &&
                                                        c.TotalScore == leaderScore && c.Rank.Value > 0 ||
                                                        c.ToJumpOffOverride).ToList();
                    }
                    else
                    {
                        // Without a leader, only entries with the override advance.
                        candidates = ordered.Where(c => c.ToJumpOffOverride).ToList();
                    }

                    break;
                }
                // Takes the first AdvancementCount entries by ranking; overrides are not
                // considered here. A count above the list size takes everyone.
                case Advancements.Qualified:
                    switch (Settings.StartingOrder)
                    {
                        case StartingOrders.ReversePreviousRanking:
                            // Turns the reversed list back into ranking order, takes the best N,
                            // and then reverses again. Example: ranking A,B,C,D with count 2 gives
                            // D,C,B,A, then A,B,C,D, then A,B, then B,A. So A, the best, starts
                            // last.
                            ordered.Reverse();
                            candidates = ordered.Take(Settings.AdvancementCount).ToList();
                            candidates.Reverse();
                            break;
                        case StartingOrders.PreviousRanking:
                            candidates = ordered.Take(Settings.AdvancementCount).ToList();
                            break;
                        case StartingOrders.PreviousStartingOrder:
                            // The best N are chosen by ranking, then put back into their previous
                            // start positions.
                            candidates = resultlist.Take(Settings.AdvancementCount).OrderBy(c => c.StartPosition)
                                .ToList();
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;
                case Advancements.IfHasTime:
                    // Only Ok entries with a positive runtime advance.
                    candidates = ordered.Where(c => c.Status == RoundCompetitorStatus.Ok && c.Runtime.Value > 0)
                        .ToList();
                    break;
                case Advancements.All:
                    // Every entry of the ordered list advances, including entries that are not Ok.
                    candidates = ordered.ToList();
                    break;
                default:
                    throw new NotImplementedException();
            }

            return candidates;
        }

        /// <summary>
        /// Follows the same two steps as the regular rules, but on team entries from the previous
        /// class's team result list. Tied teams are then ordered, and each team is expanded into
        /// its members from the previous round. The resultlist parameter is used only to find the
        /// leader for the leader-score rule.
        /// </summary>
        private List<RoundCompetitor> GetCandidatesForTeam(List<RoundCompetitor> resultlist, Round previousRound)
        {
            List<ClassCompetitor> orderedTeams;
            switch (Settings.StartingOrder)
            {
                case StartingOrders.PreviousStartingOrder:
                    // Teams are ordered by the start position of their latest round entry.
                    orderedTeams = new List<ClassCompetitor>(PreviousRound.Class.TeamResultlist.OrderBy(t => t.LatestRoundCompetitor.StartPosition));
                    break;
                case StartingOrders.PreviousRanking:
                    orderedTeams = new List<ClassCompetitor>(PreviousRound.Class.TeamResultlist);
                    break;
                case StartingOrders.ReversePreviousRanking:
                    orderedTeams = new List<ClassCompetitor>(PreviousRound.Class.TeamResultlist);
                    orderedTeams.Reverse();
                    break;
                default:
                    throw new NotImplementedException();
            }

            List<ClassCompetitor> candidateTeams;
            switch (Settings.AdvancementFromPreviousRound)
            {
                case Advancements.QualifiedAndLeader:
                    // Status and rank are read from the team entry, and the override flag from the
                    // team's latest round entry.
                    candidateTeams = orderedTeams.Where(c => c.Status == RoundCompetitorStatus.Ok && c.Rank.Value == 1
                                                             || c.LatestRoundCompetitor.ToJumpOffOverride).ToList();
                    break;
                case Advancements.QualifiedWithLeaderScore:
                {
                    // The leader is searched in the resultlist passed in, and its TotalScore is
                    // compared with each team's TotalScore.
                    var leader = resultlist.FirstOrDefault(c => c.Status == RoundCompetitorStatus.Ok && c.Rank.Value == 1);
                    if (leader != null)
                    {
                        var leaderScore = leader.TotalScore;
                        candidateTeams = orderedTeams.Where(c => c.Status == RoundCompetitorStatus.Ok &&
                                                                 c.TotalScore == leaderScore && c.Rank.Value > 0 ||
                                                                 c.LatestRoundCompetitor.ToJumpOffOverride).ToList();
                    }
                    else
                    {
                        candidateTeams = orderedTeams.Where(c => c.LatestRoundCompetitor.ToJumpOffOverride).ToList();
                    }

                    break;
                }
                case Advancements.Qualified:
                    switch (Settings.StartingOrder)
                    {
                        case StartingOrders.ReversePreviousRanking:
                            orderedTeams.Reverse();
                            candidateTeams = orderedTeams.Take(Settings.AdvancementCount).ToList();
                            candidateTeams.Reverse();
                            break;
                        case StartingOrders.PreviousRanking:
                            candidateTeams = orderedTeams.Take(Settings.AdvancementCount).ToList();
                            break;
                        case StartingOrders.PreviousStartingOrder:
                            // Qualifying teams are chosen by ranking, then put back into their
                            // latest start positions.
                            candidateTeams = PreviousRound.Class.TeamResultlist.Take(Settings.AdvancementCount)
                                .OrderBy(t => t.LatestRoundCompetitor.StartPosition).ToList();
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;
                case Advancements.IfHasTime:
                    // Only Ok teams with a positive runtime advance.
                    candidateTeams = orderedTeams.Where(c => c.Status == RoundCompetitorStatus.Ok && c.Runtime.Value > 0)
                        .ToList();
                    break;
                case Advancements.All:
                    candidateTeams = orderedTeams.ToList();
                    break;
                default:
                    throw new NotImplementedException();
            }

            var ordering = Settings.StartingOrderForTiedPlacesInPreviousRound;
            switch (ordering)
            {
                // Drawing of lots leaves the order chosen above unchanged.
                case StartingOrderForTiedPlacesInPreviousRounds.ReverseDrawingOfLots:
                    break;
                case StartingOrderForTiedPlacesInPreviousRounds.BestPreviousRankingFirst:
                    var tieComparer = new ClassTeamStartlistSorter(Class);
                    // The comparer orders teams of equal rank only, so each rank is sorted on its own and
                    // the ranks keep the order chosen above.
                    candidateTeams = candidateTeams.GroupBy(t => t.Rank.Value).SelectMany(g => g.OrderBy(t => t, tieComparer)).ToList();
                    break;
                default:
                    throw new NotImplementedException();
            }

            var candidates = new List<RoundCompetitor>();
            // Maps each qualified team to its members in the previous round, sorted by start
            // position. Dictionary.Add throws if the same team appears twice.
            var pieces = new Dictionary<ClassCompetitor, List<RoundCompetitor>>();
            foreach (var team in candidateTeams)
            {
                pieces.Add(team, new List<RoundCompetitor>(team.TeamRounds[previousRound.RoundIndex].Members
                    .OrderBy(m => m.StartPosition)));
            }

            // Teams are interleaved by member position: shorter member lists are padded with
            // leading nulls so every team has the same length. Example: teams of 4 and 3 members
            // give lists of 4, the 3-member team starting with one null, so its members ride in
            // the second to fourth passes. With no team qualified the length is zero.
            var maxPieces = pieces.Any() ? pieces.Max(t => t.Value.Count) : 0;
            foreach (var piece in pieces)
            {
                while (piece.Value.Count < maxPieces)
                {
                    piece.Value.Insert(0, null);
                }
            }

            // Each pass takes the head of every team list and removes it, so each pass puts at
            // most one rider per team on the start list. Padding nulls and withdrawn members use
            // up a slot but are not added. Example: teams X (x1, x2) and Y padded to (null, y1)
            // give x1 in the first pass and x2, y1 in the second. Because all lists have equal
            // length, they empty together and RemoveAt never sees an empty list.
            while (pieces.Any(p => p.Value.Any()))
            {
                foreach (var piece in pieces)
                {
                    var p = piece.Value.FirstOrDefault();
                    if (p != null && p.Status != RoundCompetitorStatus.Withdrawn)
                    {
                        candidates.Add(p);
                    }

                    piece.Value.RemoveAt(0);
                }
            }

            return candidates;
        }

        /// <summary>
        /// Takes entries from the previous round's start list whose own faults plus their
        /// previous-round faults add up to zero, and that have Ok status. They keep their previous
        /// start order. Example: 0 and 0 qualifies, 4 and 0 does not. No starting-order or
        /// advancement setting is applied.
        /// </summary>
        private List<RoundCompetitor> GetCandidatesForJumpOffInTwoRounds()
        {
            return new List<RoundCompetitor>(PreviousRound.Startlist).Where(c =>
                    c.TotalPointsOrFaults + (c.PreviousRoundCompetitor?.TotalPointsOrFaults ?? 0) == 0 &&
                    c.Status == RoundCompetitorStatus.Ok)
                .ToList();
        }

        /// <summary>
        /// The candidates are every rank-1 entry of the previous start list, kept in start order,
        /// followed by the lucky losers.
        /// </summary>
        private List<RoundCompetitor> GetCandidatesForCompetitionInGroups(Round previousRound)
        {
            var candidates = new List<RoundCompetitor>(PreviousRound.Startlist).Where(r => r.Rank.Value == 1).ToList();
            // Each pass picks the best Ok entry of the previous Resultlist not yet chosen: fewest
            // TotalPointsOrFaults first, then the shorter runtime. The comparisons are strict, so
            // on a full tie the entry met first is kept. When fewer entries remain, fewer lucky
            // losers are added.
            for (int i = 0; i < Settings.AdvancementLuckyLosersCount; i++)
            {
                RoundCompetitor luckyLoser = null;
                foreach (var result in previousRound.Resultlist)
                {
                    if (result.Status == RoundCompetitorStatus.Ok && !candidates.Contains(result))
                    {
                        if (luckyLoser == null ||
                            luckyLoser.TotalPointsOrFaults > result.TotalPointsOrFaults ||
                            (luckyLoser.TotalPointsOrFaults == result.TotalPointsOrFaults &&
                             luckyLoser.Runtime.Value > result.Runtime.Value))
                        {
                            luckyLoser = result;
                        }
                    }
                }

                if (luckyLoser != null)
                {
                    candidates.Add(luckyLoser);
                }
            }

            return candidates;
        }

        /// <summary>
        /// Copies only the structure: the settings through Settings.Copy, plus name, position,
        /// RideId and RoundIndex. Id, Class, the round links and all competitor lists are left at
        /// their defaults.
        /// </summary>
        internal Round GetStructureCopy()
        {
            return new Round()
            {
                Settings = Settings.Copy(),
                Name = Name,
                Position = Position,
                RideId = RideId,
                RoundIndex = RoundIndex,
            };
        }

        /// <summary>
        /// Produces one entry per team in the class team result list, in that order. The entry list
        /// is empty when that list is null or empty.
        /// </summary>
        public TeamResultlist ToInfosystemTeamResultlist()
        {
            TeamResultlist trl = new TeamResultlist();
            trl.Round = Name;
            if (Class.TeamResultlist != null && Class.TeamResultlist.Count > 0)
            {
                trl.Entries = new List<TeamResultlistCompetitor>(Class.TeamResultlist.Select(c => c.ToInfosystemTeam(this)));
            }
            else
            {
                trl.Entries = new List<TeamResultlistCompetitor>();
            }
            return trl;
        }

        /// <summary>
        /// Returns without touching the existing start list on the first round or when no
        /// candidates come back. OriginalStartlist is cleared only once candidates are known. Team
        /// entries are replaced by their members, then Startlist is rebuilt and the current
        /// database context is saved.
        /// </summary>
        public void CreateStartlist(bool reassignBibs)
        {
            if (PreviousRound == null)
                return;

            var candidates = GetCandidatesForStartlist(PreviousRound.Resultlist);
            if (candidates == null)
                return;

            OriginalStartlist.Clear();
            foreach (var c in candidates)
            {
                if (c.Type == RoundCompetitorTypes.Team)
                {
                    foreach (var member in c.Members)
                    {
                        CreateStartlistCompetitor(member, reassignBibs);
                    }
                }
                else
                    CreateStartlistCompetitor(c, reassignBibs);
            }

            UpdateStartlist();

            ((DatabaseContext)DatabaseContext.CurrentDatabaseContext).SaveChanges();
            OnPropertyChanged(nameof(Startlist));
        }

        /// <summary>
        /// StartPosition is the list count after adding, so positions run 1, 2, 3 in the order of
        /// the calls. With reassignBibs the bib equals the start position; the third competitor
        /// added gets start 3 and bib 3.
        /// </summary>
        public RoundCompetitor CreateStartlistCompetitor(RoundCompetitor previousRoundComp, bool reassignBibs)
        {

            var newComp = RoundCompetitor.CreateFromPreviousRound(previousRoundComp, this);
            OriginalStartlist.Add(newComp);
            newComp.StartPosition = OriginalStartlist.Count;
            if (reassignBibs)
                newComp.Bib = newComp.StartPosition;

            return newComp;
        }

        /// <summary>
        /// Set by Initialize from the competitor's place in Class.Rounds; zero-based, so the second
        /// round is 1.
        /// </summary>
        [NotMapped]
        public int RoundIndex { get; set; }

        [NotMapped]
        public Round PreviousRound { get; set; }

        [NotMapped]
        public Round NextRound { get; set; }

        /// <summary>
        /// Returns at once when Class is null. Otherwise it re-ranks, lets the class update only
        /// when announce is true, and always notifies the tournament.
        /// </summary>
        public void Update(bool announce)
        {
            if (Class == null) //Team
                return;

            UpdateResultlist();

            if (announce)
            {
                Class.Update(announce);
            }

            Class.Tournament.OnRoundUpdated(this);
        }

        /// <summary>
        /// Every entry first gets rank int.MaxValue and both qualification flags cleared, so
        /// competitors left out of the ranking keep no stale values.
        /// </summary>
        public void UpdateResultlist()
        {
            var comparer = new RoundSorter();
            foreach (var comp in Startlist)
            {
                comp.Rank.Value = int.MaxValue;
                comp.IsQualifiedForNextRoundAndNextRoundIsJumpOff = false;
                comp.IsQualifiedForNextRoundAndNextRoundIsMedalJumpOff = false;
            }

            // The automatic time allowed is recalculated before sorting, so ranking uses the
            // updated TimeAllowed.
            if (Class.Tournament.Settings.AutomaticTimeAllowedBasedOnBestTime == true)
            {
                CalculateAutomaticTimeAutomatically();
            }

            // Only entries that have started and are in competition are ranked; AssignRanks
            // numbers them from 1.
            var orderedStartlist = new List<RoundCompetitor>(Startlist.Where(c => c.Status != RoundCompetitorStatus.ToStart 
                                                                                  && !c.OutOfCompetition));
            orderedStartlist.Sort(comparer);
            comparer.AssignRanks(orderedStartlist, 1);

            if (Class.Settings.Type != ClassTypes.Team)
            {
                var nextRound = NextRound;
                // When the next round is a jump-off, its candidate rules run on this provisional
                // ranking to flag who would qualify. Entries are matched by Horse.
                if (nextRound != null && nextRound.Settings.IsJumpOff)
                {
                    var nextRoundStartList = nextRound.GetCandidatesForStartlist(orderedStartlist);
                    if (nextRoundStartList != null)
                    {
                        orderedStartlist.ForEach(resultlistComp =>
                        {
                            resultlistComp.IsQualifiedForNextRoundAndNextRoundIsJumpOff = nextRoundStartList.FirstOrDefault(candidate => candidate.Horse == resultlistComp.Horse) != null;
                            // The medal flag is set only for qualified entries, and only when the
                            // next round's jump-off is marked as a medal jump-off.
                            resultlistComp.IsQualifiedForNextRoundAndNextRoundIsMedalJumpOff =  resultlistComp.IsQualifiedForNextRoundAndNextRoundIsJumpOff && nextRound.Settings.JumpOffIsMedalJumpOff;
                        });
                    }
                }

                // Sorted and ranked again with the qualification flags in place.
                orderedStartlist.Sort(comparer);
                comparer.AssignRanks(orderedStartlist, 1);
            }

            Resultlist = new List<RoundCompetitor>(orderedStartlist);
        }

        /// <summary>
        /// Time allowed is the best runtime plus the configured percentage, 20 when it is unset,
        /// then rounded. Example: a best time of 60 with 20 gives 60 × 120 / 100 = 72 before
        /// rounding. Only Ok entries with a positive runtime count. With none, TimeAllowed is reset
        /// to a new Time.
        /// </summary>
        private void CalculateAutomaticTimeAutomatically()
        {
            // An unset rounding or precision falls back to its type's default value.
            var rounding = Class.Tournament.Settings.AutomaticTimeAllowedRounding.GetValueOrDefault();
            var precision = Class.Tournament.Settings.AutomaticTimeAllowedPrecision.GetValueOrDefault();
            var percentage = Class.Tournament.Settings.AutomaticTimeAllowedPercentage.GetValueOrDefault(20);
            var bestCompetitor = Startlist
                .Where(s => s.Status == RoundCompetitorStatus.Ok && s.Runtime.Value > 0)
                .OrderBy(s => s.Runtime.Value)
                .FirstOrDefault();

            if (bestCompetitor != null)
            {
                var proposedTimeAllowed = new Time(bestCompetitor.Runtime.Value * (100 + percentage) / 100, Precision.p1_10000);
                proposedTimeAllowed.Round(rounding, precision);
                Settings.TimeAllowed = proposedTimeAllowed;
            }
            else
            {
                Settings.TimeAllowed = new Time();
            }
        }

        /// <summary>
        /// The steps run in order. The start list is built, the result list is seeded, RoundIndex
        /// is taken from Class.Rounds, and the neighbouring rounds and each competitor's entries in
        /// them are linked by Horse. Then the obstacles are set up, and Update(true) ranks the
        /// round and announces it.
        /// </summary>
        public void Initialize()
        {
            UpdateStartlist();
            Resultlist = new List<RoundCompetitor>(Startlist);

            RoundIndex = Class.Rounds.IndexOf(this);
            PreviousRound = (RoundIndex > 0) ? Class.Rounds[RoundIndex - 1] : null;
            if (PreviousRound != null)
            {
                foreach (var currentComp in Startlist)
                {
                    currentComp.PreviousRoundCompetitor =
                        PreviousRound.Startlist.FirstOrDefault(c => c.Horse == currentComp.Horse);
                }
            }

            // NextRoundCompetitor finds matches only if the next round's Startlist has already
            // been built by its own UpdateStartlist; otherwise that list is empty and the links
            // stay null.
            NextRound = (RoundIndex < Class.Rounds.Count - 1) ? Class.Rounds[RoundIndex + 1] : null;
            if (NextRound != null)
            {
                foreach (var currentComp in Startlist)
                {
                    currentComp.NextRoundCompetitor =
                        NextRound.Startlist.FirstOrDefault(c => c.Horse == currentComp.Horse);
                }
            }

            foreach (var comp in Startlist)
            {
                comp.InitializeObstacles();
            }

            Update(true);
        }

        public void UpdateStartlist()
        {
            // Replaced by a new sorted collection rather than sorted in place, which also raises
            // the change notification.
            OriginalStartlist =
                new ObservableCollection<RoundCompetitor>(OriginalStartlist.OrderBy(c => c.StartPosition));

            // In non-relay classes Startlist is a direct copy of the sorted OriginalStartlist.
            if (Class.Settings.Type != ClassTypes.Stafette)
            {
                Startlist = new ObservableCollection<RoundCompetitor>(OriginalStartlist);
            }
            else
            {
                // Members with a non-empty Team are grouped by that name. Members without a team
                // get no entry here.
                var groups = OriginalStartlist
                    .Where(c => !string.IsNullOrEmpty(c.Team))
                    .GroupBy(c => c.Team)
                    .ToList();

                if (Startlist == null)
                    Startlist = new ObservableCollection<RoundCompetitor>();


                // Existing team entries are kept and re-sorted by start position, so repeated
                // calls do not rebuild them.
                Startlist = new ObservableCollection<RoundCompetitor>(Startlist.OrderBy(s => s.StartPosition));

                foreach (var members in groups)
                {
                    var team = RoundCompetitor.CreateStafette(members.ToList(), members.Key, this);

                    // A team entry is recognised by its Rider.Lastname matching the team name.
                    // Only a new team is added, registered in the database context and placed at
                    // the end of the list.
                    if (Startlist.FirstOrDefault(s => s.Rider.Lastname == members.Key) == null)
                    {
                        Startlist.Add(team);

                        ((DatabaseContext)DatabaseContext.CurrentDatabaseContext).RoundCompetiors.Add(team);

                        team.StartPosition = Startlist.Count;
                    }
                }
            }
        }

        /// <summary>
        /// True only for the second round (index 1) of a two-round or one-round-two-phases class.
        /// </summary>
        public bool IsSecondRoundOrPhase => (Class.Settings.Type == ClassTypes.OneRoundAndTwoPhases ||
                                             Class.Settings.Type == ClassTypes.TwoRounds) && RoundIndex == 1;

        public bool IsFirstPhase => Class.Settings.Type == ClassTypes.OneRoundAndTwoPhases && RoundIndex == 0;

        public bool IsSecondPhase => Class.Settings.Type == ClassTypes.OneRoundAndTwoPhases && RoundIndex == 1;

        public bool IsAmericanStyleJumpOff => Settings.IsAmericanStyleJumpOff && RoundIndex == 1;

        /// <summary>
        /// Equivalent to IsSecondRoundOrPhase or IsAmericanStyleJumpOff.
        /// </summary>
        public bool IsSecondRoundOrPhaseOrAmericanStyleJumpOff => IsSecondRoundOrPhase || (Settings.IsAmericanStyleJumpOff && RoundIndex == 1);

        /// <summary>
        /// Used by GetCandidatesForStartlist to select the clear-over-both-rounds rule.
        /// </summary>
        public bool IsTwoRoundsAndIsJumpOff => Class.Settings.Type == ClassTypes.TwoRounds && Settings.IsJumpOff;

        internal Startlist ToStartlistInfosystem()
        {
            return new Startlist()
            {
                Round = Name,
                Entries = new List<StartlistCompetitor>(Startlist.Select(c => c.ToInfosystemStartlist(this))),
            };
        }

        /// <summary>
        /// Lists only competitors still to start, in start-list order.
        /// </summary>
        public Startlist ToInfosystemRidersToGo()
        {
            return new Startlist()
            {
                Round = Name,
                Entries = Startlist.Where(c => c.Status == RoundCompetitorStatus.ToStart)
                    .Select(c => c.ToInfosystemStartlist(this)).ToList(),
            };
        }

        /// <summary>
        /// The entries come from the class-wide Resultlist, not this round's.
        /// </summary>
        public Resultlist ToInfosystemResultlist()
        {
            var results = new Resultlist();
            results.Round = Name;
            results.Entries = Class.Resultlist.Select(c => c.ToInfosystem(this)).ToList();

            // In the first round of a one-round-two-phases class, the selected competitor's entry
            // is removed while they ride the second phase with zero PointsOrFaults. Entries are
            // matched by bib string.
            if (Class.Settings.Type == ClassTypes.OneRoundAndTwoPhases && RoundIndex == 0) //1.4.5.3.
            {
                var selectedCompetitor = SelectedCompetitor;
                if (selectedCompetitor != null)
                {
                    if (selectedCompetitor.CurrentPhase == Phases.SecondPhase)
                    {
                        if (selectedCompetitor.PointsOrFaults == 0)
                        {
                            results.Entries.RemoveAll(c => c.Bib == selectedCompetitor.BibString);
                        }
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Only clears each competitor's results; Resultlist and ranks stay as they are until
        /// Update or UpdateResultlist runs.
        /// </summary>
        public void ClearResults()
        {
            foreach (var comp in Startlist)
            {
                comp.ClearResults();
            }
        }

        /// <summary>
        /// Fills each start-list competitor through its own DummyResults. Like ClearResults, it
        /// does not re-rank.
        /// </summary>
        public void DummyResults()
        {
            foreach (var comp in Startlist)
            {
                comp.DummyResults();
            }
        }
    }
}
