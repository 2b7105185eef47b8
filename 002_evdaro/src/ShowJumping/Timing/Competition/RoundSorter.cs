/*
 * Orders a round's competitors for a result list and then gives them ranks. Sorting goes through
 * CompareCompetitors, which runs a chain of private comparisons and returns the first nonzero
 * result. The chain is group, then status, total score, tiebreak, start position and bib.
 * AssignRanks walks a list once and compares each competitor only with the one before it. Ties are
 * therefore found only between neighbours, so the list is expected to be sorted with this comparer
 * first. Both parts read the round's settings for the tiebreak rule.
 */
namespace ShowJumping.Timing.Competition
{
    using System;
    using System.Collections.Generic;

    public class RoundSorter : IComparer<RoundCompetitor>
    {
        #region Constructors

        public RoundSorter()
        {
            // Groups are compared by default. Setting this to false sorts competitors from all
            // groups as one list.
            this.CompareGroups = true;
        }

        #endregion

        #region Properties

        public bool CompareGroups { get; set; }

        #endregion

        #region Methods

        public int Compare(RoundCompetitor x, RoundCompetitor y)
        {
            return this.CompareCompetitors(x, y);
        }

        internal int CompareCompetitors(RoundCompetitor a, RoundCompetitor b)
        {
            int status;
            if (this.CompareGroups) 
            { 
                status = Compare1(a, b);
                if (status != 0)
                {
                    return status;
                }
            } 
            // When both competitors go on to a jump-off whose starting order is AsRegister, only
            // the bib counts, so qualifiers stay in bib order whatever their scores. The next
            // round's setting is read from a alone.
            if (a.IsQualifiedForNextRoundAndNextRoundIsJumpOff && b.IsQualifiedForNextRoundAndNextRoundIsJumpOff && a.Round.NextRound.Settings.StartingOrder == StartingOrders.AsRegister)
            {
                return Compare8(a, b);
            }
            // Each later step is reached only when every earlier one returned 0, so start position
            // and bib settle only full ties.
            status = Compare2(a, b);
            if (status != 0)
            {
                return status;
            }
            status = Compare4(a, b);
            if (status != 0)
            {
                return status;
            }
            status = Compare3(a, b);
            if (status != 0)
            {
                return status;
            }
            status = Compare10(a, b);
            if (status != 0)
            {
                return status;
            }
            status = Compare8(a, b);
            if (status != 0)
            {
                return status;
            }
            return 0;
        }

        private static int Compare1(RoundCompetitor a, RoundCompetitor b)
        {
            // A lower group number sorts first: group 1 against group 3 gives -2.
            return a.Group - b.Group;
        }

        private static int Compare3(RoundCompetitor a, RoundCompetitor b) // schnellste Zeit
        {
            // The rule is read from a's round. A smaller runtime, or a smaller distance to the
            // ideal time, sorts first. None leaves the tie to the later steps.
            switch (a.Round.Settings.Tiebreaking)
            {
                case Tiebreakings.None:
                    return 0;
                case Tiebreakings.MinRuntime:
                    return a.Runtime.Value - b.Runtime.Value;
                case Tiebreakings.MinDifference:
                    return a.DifferenceToIdealTime.Value - b.DifferenceToIdealTime.Value;
                default:
                    throw new NotImplementedException();
            }
        }

        private static int Compare2(RoundCompetitor a, RoundCompetitor b) // Status
        {
            // Orders by the numeric value of the status enum, with the smaller value first.
            return (int)a.Status - (int)b.Status;
        }

        private static int Compare2a(RoundCompetitor a, RoundCompetitor b) // Status
        {
            int ai = Compare2a(a.Status);
            int bi = Compare2a(b.Status);

            return ai - bi;
        }

        internal static int Compare2a(RoundCompetitorStatus a)
        {
            switch (a)
            {
                case RoundCompetitorStatus.NotJumped:
                    return 0;
                case RoundCompetitorStatus.Jumping:
                case RoundCompetitorStatus.Finished:
                    return 1;
                case RoundCompetitorStatus.Withdrawal:
                    return 2;
                case RoundCompetitorStatus.NotSet:
                case RoundCompetitorStatus.Retired:
                    return 3;
                case RoundCompetitorStatus.NotQualified:
                    return 5;
                default:
                    throw new NotImplementedException();
            }
        }

        private static int Compare4(RoundCompetitor a, RoundCompetitor b) // Gesamtpunkte
        {
            // Under Table2 the higher score sorts first, and under other tables the lower one. The
            // difference is scaled by 1000 and truncated: 4 against 8 under another table gives
            // -4000. A difference below 0.001 becomes 0 and falls through to the tiebreak.
            if (a.Round.Settings.Table == Tables.Table2)
            {
                return (int)((b.TotalScore - a.TotalScore) * 1000);
            }
            else
            {
                return (int)((a.TotalScore - b.TotalScore) * 1000);
            }
        }

        private static int Compare5(RoundCompetitor a, RoundCompetitor b) // Phase
        {
            return (int)b.CurrentPhase - (int)a.CurrentPhase;
        }

        private static int Compare8(RoundCompetitor a, RoundCompetitor b) // Bib
        {
            return a.Bib - b.Bib;
        }

        private static int Compare10(RoundCompetitor a, RoundCompetitor b) // start position
        {
            return a.StartPosition - b.StartPosition;
        }

        /// <summary>
        /// Sets Rank.Value and Rank.Equal on each competitor in list order, starting at
        /// startRankFrom again whenever the group changes.
        /// </summary>
        public void AssignRanks(List<RoundCompetitor> resultlist, int startRankFrom = 1)
        {
            int nextrank = startRankFrom;
            RoundCompetitor last = null;

            foreach (RoundCompetitor current in resultlist)
            {
                // A new group restarts the numbering and forgets the previous competitor, so no
                // tie is carried across groups.
                if (last != null && last.Group != current.Group)
                {
                    nextrank = startRankFrom;
                    last = null;
                }

                // Ranks are given to competitors who have finished, and, in a jump-off, to
                // anyone not marked NotQualified.
                if (current.Status == RoundCompetitorStatus.Finished || ((!(current.Status == RoundCompetitorStatus.NotQualified)) && (current.Round.Settings.IsJumpOff))) // Ranking
                {
                    bool wasequal = false;

                    // A tie needs the same total score plus the same runtime or the same
                    // difference, depending on the tiebreak rule. With None, the score alone
                    // decides.
                    if (last != null && last.TotalScore == current.TotalScore)
                    {
                        switch (current.Round.Settings.Tiebreaking)
                        {
                            case Tiebreakings.None:
                                wasequal = true;
                                break;
                            case Tiebreakings.MinRuntime:
                                if (last.Runtime.Value == current.Runtime.Value) 
                                {
                                    wasequal = true;
                                }
                                break;
                            case Tiebreakings.MinDifference:
                                if (last.DifferenceToIdealTime.Value == current.DifferenceToIdealTime.Value)
                                {
                                    wasequal = true;
                                }
                                break;
                            default:
                                throw new NotImplementedException();
                        }
                    }

                    if (wasequal)
                    {
                        // Tied competitors share the earlier rank, and both are flagged Equal.
                        // Because nextrank still advances, scores 0, 0, 4 starting from rank 1
                        // give 1, 1, 3.
                        current.Rank.Value = last.Rank.Value;
                        last.Rank.Equal = true;
                        current.Rank.Equal = true;
                    }
                    else
                    {
                        current.Rank.Value = nextrank;
                        current.Rank.Equal = false;
                    }

                    // Outside team and pairs classes, everyone going on to a jump-off gets rank 1,
                    // replacing the value just set.
                    if (current.Round.Class.Settings.Type != ClassTypes.Team && current.Round.Class.Settings.Type != ClassTypes.Pairs && current.IsQualifiedForNextRoundAndNextRoundIsJumpOff)
                    {
                        current.Rank.Value = 1;
                    }
                }
                else if (current.Round.IsSecondRoundOrPhase)  // first round information is not needed
                {
                    // In a second round or phase with TwoPhasesAllowWithPenaltiesToSecondPhase
                    // set, a competitor who has started but is not ranked gets rank 0.
                    if (current.Status != RoundCompetitorStatus.NotJumped && current.Round.Class.Settings.TwoPhasesAllowWithPenaltiesToSecondPhase)
                    {
                        current.Rank.Equal = false;
                        current.Rank.Value = 0;
                    } 
                    else
                    {
                        // Otherwise the rank is copied from the previous competitor as a tie when
                        // that one has jumped. If not, the next number is given.
                        if (last != null && last.Status != RoundCompetitorStatus.NotJumped)
                        {
                            current.Rank.Equal = true;
                            current.Rank.Value = last.Rank.Value;
                        }
                        else
                        {
                            current.Rank.Equal = false;
                            current.Rank.Value = nextrank;
                        }
                    }
                }
                else
                {
                    current.Rank.Equal = false;
                    // Unranked competitors outside a second round or phase get int.MaxValue.
                    current.Rank.Value = int.MaxValue;
                }

                // The counter advances for every competitor, ranked or not, so unranked entries
                // still use up rank numbers.
                nextrank++;
                last = current;
            }
        }
        #endregion
    }
}
