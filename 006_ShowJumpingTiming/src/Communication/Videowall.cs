/*
 * Drives a video wall screen client from the selected tournament, class, round and competitor. A
 * background thread polls while any port is connected, a tournament is loaded and the display mode
 * is live. On each cycle it writes the current and leading competitor into the timing layout as
 * deferred property packets, compares them with the previous cycle's packets, and flushes the
 * layout when something differs or at least one second has passed. The internal Show methods are
 * separate entry points that load a layout, fill it with a start list, a result list, free text, a
 * podium or the timing view, and show it. ShowTiming must run before the live loop has a layout to
 * update.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using evdaro;
using evdaro.Assorted;
using evdaro.Reports;
using evdaro.Competition;
using ShowJumping.Timing;
using ShowJumping.Timing.Competition;
using ShowJumping.Timing.Communication;
using ShowJumping.Timing.Reports;

using System.Threading;

namespace ShowJumping.Timing.Communication
{
    public class Videowall : Screens.Exchange.ScreenClient
	{
		/// <summary>
		/// Runs OnDisplay for the whole lifetime of the object; it is started at the end of the
		/// constructor.
		/// </summary>
		private Thread displayThread;
		/// <summary>
		/// Cached application object, used for settings, the database, logging and the text shuffle
		/// switch.
		/// </summary>
		private App app;
		/// <summary>
		/// Stays null until the database reports Loaded, so the live loop and the Show methods only
		/// have data after that event.
		/// </summary>
		private Tournament tournament;
		/// <summary>
		/// Stays null until ShowTiming loads the timing layout. ShowTiming writes this field on the
		/// calling thread, and the display thread reads it on every cycle.
		/// </summary>
		internal Screens.Exchange.ScreensClientLayout timingLayout;
		/// <summary>
		/// Packets from the previous live cycle, kept so the next cycle can detect a change by
		/// matching element name and property name.
		/// </summary>
		private List<Screens.Exchange.Packets.SetPropertyPacket> lastPackets = new List<Screens.Exchange.Packets.SetPropertyPacket>();
		/// <summary>
		/// Maps each original text to its shuffled form, so the same input always yields the same
		/// output while shuffling is on.
		/// </summary>
		private Dictionary<string, string> shuffledTexts = new Dictionary<string, string>();
        
        /// <summary>
        /// The base client gets a dispatcher-backed ISynchronizeInvoke and the application's screen
        /// settings.
        /// </summary>
        public Videowall() : base((System.ComponentModel.ISynchronizeInvoke)new evdaro.Wpf.SynchronizeInvokeWrapper(Application.Current.Dispatcher), ((ShowJumping.Timing.App)Application.Current).Settings.Screens)
        {
            app = Application.Current as ShowJumping.Timing.App;

            // Marked as a background thread below, so it does not keep the process alive on
            // shutdown.
            displayThread = new Thread(OnDisplay);
            displayThread.IsBackground = true;
            displayThread.Name = "displayduringtraining";
            // The handler is attached before the thread starts. Each completed database load
            // replaces the tournament, including any later reload.
            evdaro.Application.Entity.DatabaseContext.LoadingChanged += new EventHandler<evdaro.Application.Entity.DatabaseContextLoadingChanged>(delegate(object sender, evdaro.Application.Entity.DatabaseContextLoadingChanged e)
            {
                if (e.LoadingState == evdaro.Application.Entity.DatabaseContextLoadingChanged.LoadingStates.Loaded)
                {
                    tournament = app.Database.SelectedTournament;
                }
            });

            displayThread.Start();
        }

		/// <summary>
		/// Endless polling loop on the background thread, which exits only on ThreadAbortException.
		/// Any other exception is logged and the loop continues.
		/// </summary>
		private void OnDisplay()
		{
			// MinValue makes the first idle comparison exceed one second, so the first live cycle
			// always flushes.
			DateTime lastFlush = DateTime.MinValue;
            TimeSpan sinceLastFlush;
            DateTime now;
			while (true)
			{
				try
				{
					// All three conditions must hold before any live work is done. Otherwise the
					// loop sleeps 200 ms and checks again.
					if (Ports.Any((port) => (port.ConnectionState == evdaro.Communication.enumConnectionState.Connected)) && tournament != null && app.Settings.DisplayMode == DaldemexDisplay.DisplayModes.Live)
					{
						// True when any property value differs from the last cycle. OnLive also
						// returns false while no timing layout has been loaded yet.
						bool changed = OnLive();
						if (!changed)
						{
							// With no change, a flush still happens once a second has passed. For
							// example, 0.4 s after the last flush nothing is sent, but at 1.05 s
							// the unchanged values are flushed again.
							now = System.DateTime.Now;
							sinceLastFlush = now.Subtract(lastFlush);
							changed = sinceLastFlush.TotalSeconds >= 1;
						}
						if (changed)
						{
							if (timingLayout != null)
							{
								// Sends the properties collected since BeginSetProperties in
								// OnLive.
								timingLayout.EndSetProperties();
							}
							lastFlush = System.DateTime.Now;
						}
						// Polling interval while live; the flush interval above is measured
						// separately.
						System.Threading.Thread.Sleep(50);
					}
					else
					{
						System.Threading.Thread.Sleep(200);
					}
				}
				catch (System.Threading.ThreadAbortException)
				{
					break;
				}
				catch (System.Exception ex)
				{
					app.Log.Log("Videowall display during training failed.", ex, null, true);
				}
			}
		}

		/// <summary>
		/// Refills the timing layout in deferred mode and reports whether the new packet set
		/// differs from lastPackets. Packets are matched by ElementName and PropertyName. A packet
		/// with no previous match counts as a change. Otherwise values are compared as string, int,
		/// Visibility or bool, and a value of any other type is skipped. The first difference stops
		/// the scan.
		/// </summary>
		private bool OnLive()
		{
			if (timingLayout != null)
			{
				RoundCompetitor currentActiveRoundCompetitor = tournament.SelectedClass?.SelectedRound?.SelectedCompetitor;
				bool state = false;
				// Deferred mode means SetProperty calls are collected as packets rather than sent,
				// so they can be compared before OnDisplay flushes them.
				timingLayout.BeginSetProperties(true);
				OnLive(timingLayout, currentActiveRoundCompetitor);
				List<Screens.Exchange.Packets.SetPropertyPacket> packets = timingLayout.GetDeferedSetpropertiesPackets();

				foreach (var curPacket in packets)
				{
					var lastPacket = lastPackets.FirstOrDefault(new Func<Screens.Exchange.Packets.SetPropertyPacket, bool>((packet) =>
						{
							return packet.ElementName == curPacket.ElementName && packet.PropertyName == curPacket.PropertyName;
						}));

					if (lastPacket != null)
					{
						// An equal string does not stop here. It falls through the int, Visibility
						// and bool tests, none of which match a string, and reaches the continue.
						string lastValueAsString = lastPacket.Value as string;

						if (lastValueAsString != null && lastValueAsString != (string)curPacket.Value)
						{
							state = true;
							break;
						}

						object lastValue = lastPacket.Value;

						int lastInt = 0;
						if (lastValue is int)
						{
							lastInt = (int)lastValue;
							// The current value is cast to the type of the previous value, so the
							// same property is expected to keep its value type between cycles.
							if (lastInt != (int)curPacket.Value)
							{
								state = true;
								break;
							}
						}
						else
						{
							Visibility lastVisibilty = Visibility.Collapsed;
							if (lastValue is Visibility)
							{
								lastVisibilty = (Visibility)lastValue;
								if (lastVisibilty != (Visibility)curPacket.Value)
								{
									state = true;
									break;
								}
							}
							else
							{
								bool lastBool = false;

								if (lastValue is bool)
								{
									lastBool = (bool)lastValue;
									if (lastBool != (bool)curPacket.Value)
									{
										state = true;
										break;
									}
								}
								else
								{
									continue;
								}
							}
						}
					}
					else
					{
						state = true;
						break;
					}
				}
								
				// Replaced on every call, changed or not, so the next cycle always compares
				// against the most recent snapshot. Only current packets are scanned, so a
				// property present only in the previous set is not seen as a change.
				lastPackets = packets;

				return state;
			}
			return false;
		}

		/// <summary>
		/// Writes every live field of the timing layout. It always writes through the timingLayout
		/// field, and the layout argument is not read. A null competitor sets only the root
		/// element's Hide property to false. Otherwise the fields are filled and root Hide is set
		/// to true at the end.
		/// </summary>
		private void OnLive(Screens.Exchange.ScreensClientLayout layout, RoundCompetitor currentActiveRoundCompetitor)
		{
            if (timingLayout == null)
            {
                return;
            }

			if (currentActiveRoundCompetitor == null)
			{
				timingLayout.SetProperty("", "Hide", false);
				return;
			}

            int newBib = 0;
            int newRank = 0;
            string newNation = "";
            string newRuntime = "";
            string newFaults = "";
            // The locals start at 0 or empty string, because fillValuesFromCompetitor leaves some
            // of them unchanged on certain paths.
            fillValuesFromCompetitor(currentActiveRoundCompetitor, ref newBib, ref newRank, ref newNation, ref newRuntime, ref newFaults);
            
			// Class
			timingLayout.SetProperty("wMain", "Text", currentActiveRoundCompetitor == null ? "" : currentActiveRoundCompetitor.Round.Class.Name);

            // Phase
            timingLayout.SetProperty("wJump", "Hide", currentActiveRoundCompetitor != null && currentActiveRoundCompetitor.Round.Settings.IsJumpOff);
            // The right-hand side evaluates to false, so wJumpOff Hide is true only for a non-null
            // competitor in a round that is not a jump-off.
            timingLayout.SetProperty("wJumpOff", "Hide", (currentActiveRoundCompetitor == null || currentActiveRoundCompetitor.Round.Settings.IsJumpOff) == (false ? true : false));

            // Data current
            timingLayout.SetProperty("wBib", "Text", currentActiveRoundCompetitor != null ? currentActiveRoundCompetitor.BibString : "");
            // Text fields go through getCorrectContent, but the image Content on the next line
            // receives the raw nation, so it is never shuffled.
            timingLayout.SetProperty("wNat", "Text", getCorrectContent((currentActiveRoundCompetitor != null ? currentActiveRoundCompetitor.RiderNation : "")));
            timingLayout.SetProperty("wNatImage", "Content", (currentActiveRoundCompetitor != null ? currentActiveRoundCompetitor.RiderNation : ""));
            timingLayout.SetProperty("wName", "Text", getCorrectContent(currentActiveRoundCompetitor != null ? currentActiveRoundCompetitor.RiderNameForOutput : ""));
            timingLayout.SetProperty("wClub", "Text", getCorrectContent(currentActiveRoundCompetitor == null ? "" : currentActiveRoundCompetitor?.Rider?.Club));
            timingLayout.SetProperty("wHorse", "Text", getCorrectContent(currentActiveRoundCompetitor != null ? currentActiveRoundCompetitor.HorseName : ""));
            timingLayout.SetProperty("wDesc", "Text", getCorrectContent(currentActiveRoundCompetitor != null ? currentActiveRoundCompetitor.HorseDescendant : ""));
            timingLayout.SetProperty("wNr", "Text", getCorrectContent(currentActiveRoundCompetitor != null ? currentActiveRoundCompetitor.HorseHeadNr : ""));

            // Resultlist
            timingLayout.SetProperty("wFaults", "Text", newFaults);
            timingLayout.SetProperty("wTime", "Text", newRuntime);
            timingLayout.SetProperty("wRuntime", "Text", newRuntime);
            // newNation holds the rank-or-state text produced by fillValuesFromCompetitor, which
            // is what the rank field displays.
            timingLayout.SetProperty("wRank", "Text", newNation);
            // True for any positive rank, including the 99999 used for competitors without a valid
            // state. A qualified first-phase competitor has rank 0, which gives false.
            timingLayout.SetProperty("wRankBox", "Hide", newRank > 0);

            // Round and team
            timingLayout.SetProperty("wRound", "Text", (tournament.SelectedClass.Settings.Type == ClassTypes.TwoRounds || tournament.SelectedClass.Settings.Type == ClassTypes.TwoPhase) ? currentActiveRoundCompetitor.Round.Name : "");
            timingLayout.SetProperty("wTeam", "Text", currentActiveRoundCompetitor != null ? currentActiveRoundCompetitor.Team : "");
            timingLayout.SetProperty("wPhaseTeams", "Hide", currentActiveRoundCompetitor != null && currentActiveRoundCompetitor.Round.Class.Settings.Type == ClassTypes.Team);
            timingLayout.SetProperty("wPhaseJumpOff", "Hide", currentActiveRoundCompetitor != null && currentActiveRoundCompetitor.Round.Settings.IsJumpOff);

			// Data prepared (first of the resultlist)
            RoundCompetitor preparedRoundCompetitor = null;

            // The prepared block shows the head of the class result list, reusing the same locals.
            // Because fillValuesFromCompetitor does not reset bib or nation for a null element,
            // those keep the current competitor's values when the result list is empty.
            if (currentActiveRoundCompetitor.Round.Class.Settings.Type == ClassTypes.TwoRounds)
            {
                preparedRoundCompetitor = currentActiveRoundCompetitor.Round.Class.Resultlist.FirstOrDefault()?.LatestRoundCompetitor;
                fillValuesFromCompetitor(preparedRoundCompetitor, ref newBib, ref newRank, ref newNation, ref newRuntime, ref newFaults);
            }
            else
            {
                preparedRoundCompetitor = currentActiveRoundCompetitor.Round.Class.Resultlist.FirstOrDefault()?.LatestRoundCompetitor;
                fillValuesFromCompetitor(preparedRoundCompetitor, ref newBib, ref newRank, ref newNation, ref newRuntime, ref newFaults);
            }

            // Hide is set to true only when a leading competitor exists.
            timingLayout.SetProperty("wPrepared", "Hide", preparedRoundCompetitor != null);
            timingLayout.SetProperty("wPreparedBib", "Text", preparedRoundCompetitor != null ? preparedRoundCompetitor.BibString : "");
            timingLayout.SetProperty("wPreparedNat", "Text", getCorrectContent(preparedRoundCompetitor != null ? preparedRoundCompetitor.RiderNation : ""));
            timingLayout.SetProperty("wPreparedNatImage", "Content", preparedRoundCompetitor != null ? preparedRoundCompetitor.RiderNation : "");
            timingLayout.SetProperty("wPreparedName", "Text", getCorrectContent(preparedRoundCompetitor != null ? preparedRoundCompetitor.RiderName : ""));
            timingLayout.SetProperty("wPreparedHorse", "Text", getCorrectContent(preparedRoundCompetitor != null ? preparedRoundCompetitor.HorseName : ""));
            timingLayout.SetProperty("wPreparedDesc", "Text", getCorrectContent(preparedRoundCompetitor != null ? preparedRoundCompetitor.HorseDescendant : ""));
            timingLayout.SetProperty("wPreparedMother", "Text", getCorrectContent(preparedRoundCompetitor != null ? preparedRoundCompetitor.HorseDescendant : ""));
            timingLayout.SetProperty("wPreparedNr", "Text", getCorrectContent(preparedRoundCompetitor != null ? preparedRoundCompetitor.HorseHeadNr : ""));
            timingLayout.SetProperty("wPreparedFaults", "Text", newFaults);
            timingLayout.SetProperty("wPreparedTime", "Text", newRuntime);

            timingLayout.SetProperty("", "Hide", true);
        }

		/// <summary>
		/// Derives the display values for one competitor. Faults and runtime come from the element.
		/// Rank and the rank-or-state text are cleared for a first-phase competitor who qualified
		/// for the second phase. An invalid state overrides everything afterwards, and a null
		/// element clears rank, runtime and faults only.
		/// </summary>
		private void fillValuesFromCompetitor(RoundCompetitor element, ref int newBib, ref int newRank, ref string newNation, ref string newRuntime, ref string newFaults)
        {
            if (element != null)
            {
                newBib = element.Bib;

                // Faults are set for team, normal and jump-off rounds alike.
                newFaults = element.TotalPointsOrFaultsForDisplayString;

                // A negative runtime means no display value yet, so a default-constructed Time is
                // formatted with the class's precision and the tournament's minutes-and-seconds
                // setting.
                if (element.RuntimeInCurrentPhaseForDisplay.Value >= 0)
                {
                    newRuntime = element.RuntimeInCurrentPhaseForDisplayString;
                }
                else
                {
                    newRuntime = new Time().ToRuntimeOrSeconds(element.Round.Class.Settings.TimePrecision, element.Round.Class.Tournament.Settings.DisplayShowMinutesAndSeconds);
                }


                if (element.Round.IsFirstPhase && element.QualifyForSecondPhase) // Qualified for second phase = no rankings in the phase - will be shown in next phase
                {
                    newRank = 0;
                    newNation = "";
                }
                else
                {
                    // For a competitor without a status yet, newNation is left as it was. Any other status
                    // writes the rank-or-state text into it.
                    switch (element.Status)
                    {
                        case RoundCompetitorStatus.None:
                            break;
                        default:
                            newNation = element.RankOrStateForDisplayString;
                            break;
                    }
                    
                    newRank = element.RankForDisplay.Value;
                }

                // Checked last, so it overrides the earlier branches. Runtime and faults are
                // blanked, the status name becomes the text, and rank becomes 99999, which is
                // positive and so counts as ranked in the hide checks.
                if (!element.HasValidState)
                {
                    newRuntime = "";
                    newFaults = "";
                    newNation = element.Status.ToString();
                    newRank = 99999;
                    return;
                }   
            }
            else
            {
                // Bib and nation are left as they were, so callers see the values from any earlier
                // call.
                newRank = 0;
                newRuntime = "";
                newFaults = "";

                return;
            }
        }

        /// <summary>
        /// Returns "" for null and otherwise either the input or its shuffled form, depending on
        /// ShuffleTextes.
        /// </summary>
        private string getCorrectContent(string input)
        {
            if (input == null)
            {
                return "";
            }
            
            if (app.ShuffleTextes)
            {
                string result;
                // The cached result is reused so that repeated live cycles send the same text for
                // unchanged input, and the change check in OnLive does not see a new string on
                // every cycle.
                if (shuffledTexts.TryGetValue(input, out result))
                {
                    return result;
                }

                string value = input.Shuffle();
                shuffledTexts[input] = value;

                return value;
            }

            return input;
        }

        /// <summary>
        /// Elements are numbered from one. For example, a list of two strings fills Content1 and
        /// Content2. The layout is loaded fresh each call and is not kept in a field.
        /// </summary>
        internal void ShowFreetext(List<string> renames)
        {
            Screens.Exchange.ScreensClientLayout layout = LoadLayout(app.Settings.VideowallFreetextLayout);
            for (int i = 0; i < renames.Count; i += 1)
            {
                layout.SetProperty("Content" + (i + 1).ToString(), "Content", renames[i]);
            }

            layout.Show();
        }

        /// <summary>
        /// Reads tournament directly, so it relies on a completed database load. It does nothing
        /// when no class or round is selected.
        /// </summary>
        internal void ShowStartlist()
        {
            Class currentClass = this.tournament.SelectedClass;
            if (currentClass != null)
            {
                Round currentRound = currentClass.SelectedRound;
                if (currentRound != null)
                {
                    Screens.Exchange.ScreensClientLayout layout = LoadLayout(app.Settings.VideowallListLayout);

                    // The columns are added in a different order from their numbering. Cells are
                    // assigned by name, so the order does not change which value lands in which
                    // column.
                    Screens.Exchange.Packets.ListData listData = new Screens.Exchange.Packets.ListData();
                    listData.Table.Columns.Add("wCol1", typeof(string));
                    listData.Table.Columns.Add("wCol2", typeof(string));
                    listData.Table.Columns.Add("wCol7", typeof(string));
                    listData.Table.Columns.Add("wCol3", typeof(string));
                    listData.Table.Columns.Add("wCol5", typeof(string));
                    listData.Table.Columns.Add("wCol6", typeof(string));
                    listData.Table.Columns.Add("wCol4", typeof(string));
                    listData.Table.Columns.Add("wCol8", typeof(string));

                    layout.SetProperty("wColumn0", "Text", currentClass.Name);
                    layout.SetProperty("wContent0", "Hide", true);
                    layout.SetProperty("wContent1", "Hide", false);
                    layout.SetProperty("wContent2", "Hide", false);

                    int rowCounter = 0;
                    foreach (var competitor in currentRound.Startlist)
                    {
                        DataRow row = listData.Table.NewRow();
                        // Zero-based row index in the order of the round's start list.
                        row["wCol0"] = rowCounter;
                        row["wCol1"] = competitor.StartPosition.ToString();
                        row["wCol2"] = competitor.BibString;
                        row["wCol3"] = getCorrectContent(competitor.HorseDescendant);
                        row["wCol4"] = getCorrectContent(competitor.RiderNation);
                        row["wCol5"] = getCorrectContent(competitor.HorseHeadNr);
                        row["wCol6"] = getCorrectContent(competitor.RiderNameForOutput);
                        row["wCol7"] = getCorrectContent(competitor.HorseName);
                        // The nation is placed here unshuffled, next to the possibly shuffled copy
                        // in wCol4.
                        row["wCol8"] = competitor.RiderNation;

                        listData.Table.Rows.Add(row);
                        rowCounter += 1;
                    }

                    layout.SetProperty("wContent0", "DataContext", listData);
                    layout.Show();
                }
            }
        }

        /// <summary>
        /// Same layout and frame as the start list, but the rows come from the class's team result
        /// list rather than the selected round.
        /// </summary>
        internal void ShowTeamResultlist()
        {
            Class currentClass = this.tournament.SelectedClass;
            if (currentClass != null)
            {
                Round currentRound = currentClass.SelectedRound;
                if (currentRound != null)
                {
                    Screens.Exchange.ScreensClientLayout layout = LoadLayout(app.Settings.VideowallListLayout);

                    Screens.Exchange.Packets.ListData listData = new Screens.Exchange.Packets.ListData();
                    listData.Table.Columns.Add("wCol2", typeof(string));
                    listData.Table.Columns.Add("wCol3", typeof(string));
                    listData.Table.Columns.Add("wCol4", typeof(string));
                    listData.Table.Columns.Add("wCol6", typeof(string));
                    listData.Table.Columns.Add("wCol8", typeof(string));

                    layout.SetProperty("wColumn0", "Text", currentClass.Name);
                    layout.SetProperty("wContent0", "Hide", true);
                    layout.SetProperty("wContent1", "Hide", false);
                    layout.SetProperty("wContent2", "Hide", false);

                    int rowCounter = 0;
                    foreach (var teamCompetitor in currentRound.Class.TeamResultlist)
                    {
                        DataRow row = listData.Table.NewRow();
                        row["wCol0"] = rowCounter;
                        // A rank of zero or less shows as blank, so unranked teams have no
                        // position text.
                        row["wCol2"] = (teamCompetitor.Rank.Value > 0 ? teamCompetitor.RankString : "");
                        row["wCol3"] = getCorrectContent(teamCompetitor.Team);
                        // The team name fills both wCol3 and wCol4.
                        row["wCol4"] = getCorrectContent(teamCompetitor.Team);
                        row["wCol6"] = teamCompetitor.RuntimeString;
                        row["wCol8"] = teamCompetitor.TotalString;

                        listData.Table.Rows.Add(row);
                        rowCounter += 1;
                    }

                    layout.SetProperty("wContent0", "DataContext", listData);
                    layout.Show();
                }
            }
        }

        /// <summary>
        /// Rows come from the whole class result list in its order, though a selected round is
        /// still required.
        /// </summary>
        internal void ShowResultlist()
        {
            Class currentClass = this.tournament.SelectedClass;
            if (currentClass != null)
            {
                Round currentRound = currentClass.SelectedRound;
                if (currentRound != null)
                {
                    Screens.Exchange.ScreensClientLayout layout = LoadLayout(app.Settings.VideowallListLayout);

                    Screens.Exchange.Packets.ListData listData = new Screens.Exchange.Packets.ListData();
                    listData.Table.Columns.Add("wCol1", typeof(string));
                    listData.Table.Columns.Add("wCol2", typeof(string));
                    listData.Table.Columns.Add("wCol3", typeof(string));
                    listData.Table.Columns.Add("wCol4", typeof(string));
                    listData.Table.Columns.Add("wCol5", typeof(string));
                    listData.Table.Columns.Add("wCol6", typeof(string));
                    listData.Table.Columns.Add("wCol7", typeof(string));
                    listData.Table.Columns.Add("wCol8", typeof(string));
                    listData.Table.Columns.Add("wCol9", typeof(string));
                    listData.Table.Columns.Add("wCol10", typeof(string));

                    layout.SetProperty("wColumn0", "Text", currentClass.Name);
                    layout.SetProperty("wContent0", "Hide", true);
                    layout.SetProperty("wContent1", "Hide", false);
                    layout.SetProperty("wContent2", "Hide", false);

                    int rowCounter = 0;
                    foreach (var competitor in currentRound.Class.Resultlist)
                    {
                        DataRow row = listData.Table.NewRow();
                        row["wCol0"] = rowCounter;
                        row["wCol1"] = (competitor.Rank.Value > 0 ? competitor.RankString : "");
                        row["wCol2"] = competitor.BibString;
                        // A missing horse or rider becomes an empty string before shuffling, so
                        // missing links produce blank cells.
                        row["wCol3"] = getCorrectContent(competitor.Horse?.Name ?? "");
                        row["wCol4"] = getCorrectContent(competitor.HorseDescendant);
                        row["wCol5"] = getCorrectContent(competitor.HorseHeadNr);
                        row["wCol6"] = getCorrectContent(competitor.Rider?.NameForOutput ?? "");
                        // Both nation columns get the raw, unshuffled nation.
                        row["wCol7"] = competitor.Rider?.Nation ?? "";
                        row["wCol8"] = competitor.Rider?.Nation ?? "";
                        row["wCol9"] = competitor.RuntimeString;
                        row["wCol10"] = competitor.TotalString;

                        listData.Table.Rows.Add(row);
                        rowCounter += 1;
                    }

                    layout.SetProperty("wContent0", "DataContext", listData);
                    layout.Show();
                }
            }
        }

        /// <summary>
        /// Loads the timing layout and stores it in the field, which also lets the background live
        /// loop start updating it. The initial values are written in one deferred batch, flushed,
        /// and then the layout is shown.
        /// </summary>
        internal void ShowTiming()
        {
            this.timingLayout = LoadLayout(this.app.Settings.VideowallTimingLayout);
            this.timingLayout.BeginSetProperties(false);
            // Called outside the display thread, so this write can overlap with a live cycle once
            // timingLayout is set.
            OnLive(this.timingLayout, this.tournament.SelectedClass?.SelectedRound?.SelectedCompetitor);
            this.timingLayout.EndSetProperties();
            this.timingLayout.Show();
        }

        /// <summary>
        /// Fills three podium slots from the first three result list entries. A slot with no entry
        /// gets empty card text, name, horse and nation.
        /// </summary>
        internal void ShowPodium()
        {
            Class currentClass = this.tournament.SelectedClass;
            if (currentClass != null)
            {
                if (currentClass.SelectedRound != null)
                {
                    Screens.Exchange.ScreensClientLayout layout = LoadLayout(app.Settings.VideowallPodiumLayout);

                    layout.SetProperty("wTitle", "Text", currentClass.Name);
                    // Only counters 0 to 2 occur, so the default branch below is never reached by
                    // this loop.
                    for (int counter = 0; counter < 3; counter += 1)
                    {
                        string description = "";

                        switch (counter)
                        {
                            case 0:
                                description = "Winner";
                                break;
                            case 1:
                                description = "Second";
                                break;
                            case 2:
                                description = "Third";
                                break;
                            default:
                                throw new System.NotSupportedException();
                        }

                        // The bounds check blanks missing places. For example, with two results
                        // the third slot gets null and every wCard3, wName3, wHorse3 and wNat3
                        // value is empty.
                        RoundCompetitor element = (currentClass.Resultlist.Count > counter ? currentClass.Resultlist[counter].LatestRoundCompetitor : null);

                        layout.SetProperty("wCard" + (counter + 1).ToString(), "Content", (element != null ? description : ""));
                        layout.SetProperty("wName" + (counter + 1).ToString(), "Text", getCorrectContent(element != null ? element.RiderNameForOutput : ""));
                        layout.SetProperty("wHorse" + (counter + 1).ToString(), "Text", getCorrectContent(element != null ? element.HorseName : ""));
                        layout.SetProperty("wNat" + (counter + 1).ToString(), "Content", (element != null ? element.RiderNation : ""));
                    }

                    layout.Show();
                }
            }
        }
    }
}
