/*
 * Tournament entity with its settings, classes, riders, horses and timestamps. Initialize puts
 * timestamps in time order and builds name-sorted rider and horse lists. Those lists are copies
 * and must be rebuilt with SortRidersAndHorses after the collections change. The tournament also
 * raises events when a competitor is staged or a round is updated.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using evdaro.Application;
using evdaro.Assorted;

namespace ShowJumping.Timing.Competition
{
	[Table("Tournaments")]
	public class Tournament : BindableBase
	{
		public Tournament()
		{
			// Every construction, including the empty tournament created by seeding, overwrites
			// the static Instance, so it points to the most recently created tournament.
			Instance = this;

			Settings = new TournamentSettings();
			Classes = new ObservableCollection<Class>();
			Riders = new ObservableCollection<Rider>();
			Horses = new ObservableCollection<Horse>();
			Timestamps = new ObservableCollection<Timestamp>();
		}

		public static Tournament Instance { get; set; }

		#region db properties

		public int Id { get; set; }

		public TournamentSettings Settings { get; set; }

		private ObservableCollection<Class> classes;

		public ObservableCollection<Class> Classes
		{
			get { return classes; }
			set
			{
				classes = value;
				OnPropertyChanged("Classes");
			}
		}

		public ObservableCollection<Rider> Riders { get; set; }

		public ObservableCollection<Horse> Horses { get; set; }

		public ObservableCollection<Timestamp> Timestamps { get; set; }

		#endregion db properties

		// sortierte liste zB fuer die quick selection
		public List<Rider> RidersOrdered { get; set; }
		public List<Horse> HorsesOrdered { get; set; }

		public void Initialize()
		{
			// Replaces the collection with a new one sorted by timestamp value.
			Timestamps = new ObservableCollection<Timestamp>(Timestamps.ToList().OrderBy(t => t.Time.Value));

			SortRidersAndHorses();
		}

		public void SortRidersAndHorses()
		{
			// Builds snapshot lists ordered by name. Later additions to Riders or Horses do not
			// appear here until this method runs again.
			RidersOrdered = new List<Rider>(Riders.OrderBy(c => c.Name));
			HorsesOrdered = new List<Horse>(Horses.OrderBy(h => h.Name));

			OnPropertyChanged("RidersOrdered");
			OnPropertyChanged("HorsesOrdered");
		}

		private Class selectedClass;

		public Class SelectedClass
		{
			get { return selectedClass; }
			set
			{
				selectedClass = value;
				OnPropertyChanged("SelectedClass");
			}
		}

		/// <summary>
		/// Not persisted, so the previous selection lasts only while the program runs.
		/// </summary>
		[NotMapped]
		public RoundCompetitor PreviousSelectedCompetitor { get; set; }

		#region private properties

		[NotMapped]
		internal RoundCompetitor currentSelectedCompetitor;

		#endregion private properties

		#region events

		public event EventHandler<CompetitorStagedEventArgs> CompetitorStaged;

		internal void OnCompetitorStaged(RoundCompetitor selectedCompetitor)
		{
			Events.OnEvent(CompetitorStaged, this, new CompetitorStagedEventArgs() { Competitor = selectedCompetitor });
		}

		public event EventHandler<RoundUpdatedEventArgs> RoundUpdated;

		internal void OnRoundUpdated(Round round)
		{
			Events.OnEvent(RoundUpdated, this, new RoundUpdatedEventArgs() { Round = round });
		}

		#endregion events
	}

	public class CompetitorStagedEventArgs : EventArgs
	{
		private RoundCompetitor competitor;

		public RoundCompetitor Competitor
		{
			get { return competitor; }
			set { competitor = value; }
		}
	}
}
