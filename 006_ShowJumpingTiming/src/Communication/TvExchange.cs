/*
 * Serves TV graphics data over the inherited communication channel in two ways. Incoming request
 * objects ask for the event structure, a round's start list or a class's result list, and each
 * answer is built from app.Database and sent back. A background thread also pushes a TvLive
 * snapshot of the selected competitor every 37 ms, once the database loading event has stored the
 * selected tournament. InitializeTvCompetitor fills the shared bib, horse, rider and start
 * position fields for the start list, result list and live objects alike. Unlike the result and
 * start list replies, the live snapshot is resent on every poll with no check for changes.
 */
using evdaro.Communication;
using ShowJumping.Exchange.Tv;
using ShowJumping.Timing.Competition;
using System;
using System.Data.Entity;
using System.Linq;
using System.Threading;
using System.Windows;

namespace ShowJumping.Timing.Communication
{
    public class TvExchange : evdaro.Communication.Communication
    {
        /// <summary>
        /// If the application is not App, the constructor returns before wiring events or starting
        /// the live thread.
        /// </summary>
        private App app = Application.Current as App;
        private Thread thread;
        private Tournament tournament;
        public TvExchange() : base(new evdaro.Wpf.SynchronizeInvokeWrapper(Application.Current.Dispatcher), (Application.Current as App).Settings.TvExchange)
        {
            if (app == null)
            {
                return;
            }
            evdaro.Application.Entity.DatabaseContext.LoadingChanged += DatabaseContext_LoadingChanged;
            ObjectReceived += TvExchange_ObjectReceived;
            thread = new Thread(OnDisplay);
            thread.Start();
            thread.IsBackground = true;
        }

        private void DatabaseContext_LoadingChanged(object sender, evdaro.Application.Entity.DatabaseContextLoadingChanged e)
        {
            if (e.LoadingState == evdaro.Application.Entity.DatabaseContextLoadingChanged.LoadingStates.Loaded)
            {
                tournament = app.Database.SelectedTournament;
            }
        }

        /// <summary>
        /// Dispatches on the runtime type of the received object; any other type is ignored and
        /// gets no reply.
        /// </summary>
        private void TvExchange_ObjectReceived(object sender, ObjectReceivedEventArgs args)
        {
            object e = args.Object;
            if(e is RequestTvEvent)
            {
                Event(e as RequestTvEvent);
            }
            else if(e is RequestTvStartlist)
            {
                Startlist(e as RequestTvStartlist);
            }
            else if (e is RequestTvResultlist)
            {
                Resultlist(e as RequestTvResultlist);
            }
        }

        /// <summary>
        /// Reads the selected tournament from app.Database, not from the tournament field. Each
        /// class is sent together with all of its rounds in a single TvEvent.
        /// </summary>
        private void Event(RequestTvEvent request)
        {
            TvEvent result = new TvEvent();
            foreach(var c in app.Database.SelectedTournament.Classes)
            {
                var tvclass = CreateClass(c);
                result.Classes.Add(tvclass);
            }
            Send(result);
        }

        private TvClass CreateClass(Class c)
        {
            TvClass result = new TvClass();
            result.Id = c.Id;
            result.Name = c.NameAndNumber;

            foreach (var r in c.Rounds)
            {
                var r1 = GetRound(r);
                result.Rounds.Add(r1);
            }
            return result;
        }

        private TvRound GetRound(Round round)
        {
            var result = new TvRound()
            {
                Name = round.Name,
                Id = round.Id,
                TimeAllowed = ((int)round.Settings.TimeAllowed.TotalSeconds).ToString()
            };
            return result;
        }

        private void Startlist(RequestTvStartlist request)
        {
            // An unknown round id produces no reply at all.
            var round = app.Database.Rounds.FirstOrDefault(x => x.Id == request.RoundId);
            if (round == null)
            {
                return;
            }
            var result = new TvStartlist();
            result.RoundId = round.Id;
            // The title combines class and round, e.g. "class name and number - round name".
            result.Name = round.Class.NameAndNumber + " - " + round.Name;
            // Entries are sent in the round's Startlist order, and each keeps its own
            // StartPosition.
            foreach (var startlistItem in round.Startlist)
            {
                var r = new TvCompetitorResult();
                r.Faults = startlistItem.TotalPointsOrFaultsString;
                r.Time = startlistItem.Runtime;
                r.TimeString = startlistItem.RuntimeString;
                InitializeTvCompetitor(r, startlistItem);
                r.Total = startlistItem.TotalString;
                result.Startlist.Add(r);
            }
            Send(result);
        }

        private void Resultlist(RequestTvResultlist request)
        {
            // An unknown class id produces no reply.
            var cl = app.Database.Classes.FirstOrDefault(x => x.Id == request.ClassId);
            if (cl == null)
            {
                return;
            }
            var result = new TvResultlist();
            result.Name = cl.NameAndNumber;
            result.ClassId = cl.Id;
            // Total, time, rank and status come from the result list entry. Bib, horse, rider and
            // the qualification flag come from its LatestRoundCompetitor.
            foreach (var startlistItem in cl.Resultlist)
            {
                var r = new TvCompetitorResult();
                r.Total = startlistItem.TotalString;
                r.Time = startlistItem.Runtime;
                r.Rank = startlistItem.Rank.Value;
                r.JumpOff = startlistItem.JumpOffNr;
                r.TimeString = startlistItem.RuntimeString;
                r.Faults = startlistItem.TotalPointsOrFaultsString;
                r.IsQualifiedForNextRound = startlistItem.LatestRoundCompetitor.IsQualifiedForNextRoundAndNextRoundIsJumpOff;
                InitializeTvCompetitor(r, startlistItem.LatestRoundCompetitor);
                r.Status = startlistItem.Status;
                result.Resultlist.Add(r);
            }
            Send(result);
        }

        /// <summary>
        /// Writes into r.Horse and r.Rider, so the target must already hold both objects.
        /// </summary>
        private void InitializeTvCompetitor(TvCompetitor r, RoundCompetitor startlistItem)
        {
            r.Bib = startlistItem.BibString;
            r.Horse.Name = startlistItem.HorseName;
            r.Rider.Nation = startlistItem.RiderNation;
            r.Rider.Firstname = startlistItem.RiderFirstname;
            r.Rider.Lastname = startlistItem.RiderLastname;
            r.StartPosition = startlistItem.StartPosition;
        }

        /// <summary>
        /// Uses the same loop rules as the request side's data, with a 37 ms pause. An abort ends
        /// the loop, and other exceptions only skip one poll.
        /// </summary>
        private void OnDisplay()
        {
            while (true)
            {
                try
                {
                    if (tournament != null)
                    {
                        OnDisplaySafe();
                    }
                }
                catch (ThreadAbortException)
                {
                    break;
                }
                catch (Exception)
                {
                }
                Thread.Sleep(37);
            }
        }

        private void OnDisplaySafe()
        {
            var c = tournament.SelectedClass;
            var r = c?.SelectedRound;
            var rc = r?.SelectedCompetitor;
            if (rc == null)
            {
                return;
            }
            // A new snapshot is built and sent on every poll, even when nothing has changed.
            TvLive tvLive = new TvLive();
            tvLive.Total = rc.TotalString;
            tvLive.Faults = rc.TotalPointsOrFaultsForDisplay;
            tvLive.Phase = rc.CurrentPhase;
            tvLive.IsQualifiedForNextRound = rc.IsQualifiedForNextRoundAndNextRoundIsJumpOff;
            tvLive.Status = rc.Status;
            tvLive.Time = rc.RuntimeInCurrentPhaseForDisplay;
            InitializeTvCompetitor(tvLive, rc);
            tvLive.Rank = rc.RankForDisplay.Value;
            tvLive.TimeOfDayForStartRuntime = rc.TimeOfDayForRuntime;
            // The time allowed comes from the competitor's own round and is sent as whole seconds
            // in text.
            tvLive.TimeAllowed = ((int)rc.Round.Settings.TimeAllowed.TotalSeconds).ToString();
            Send(tvLive);
        }
    }
}
