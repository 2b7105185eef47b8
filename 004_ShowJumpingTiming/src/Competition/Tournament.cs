/*
 * Tournament entity holding the classes, riders, horses and timestamps, plus copies of the riders
 * and horses ordered by name. The constructor points the static Instance at the newest tournament
 * object. Initialize orders the timestamps by time and rebuilds the ordered lists. The two
 * internal methods raise CompetitorStaged and RoundUpdated for listeners.
 */
using System;
using evdaro.Application;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations.Schema;
using evdaro.Assorted;

namespace ShowJumping.Timing.Competition
{
    [Table("Tournaments")]
    public class Tournament : BindableBase
    {
        private ObservableCollection<Class> classes;
        private Class selectedClass;

        public int Id { get; set; }
        public TournamentSettings Settings { get; set; }
        public ObservableCollection<Class> Classes { get => classes; set {
                classes = value;
                OnPropertyChanged("Classes");
            }
        }

        public ObservableCollection<Rider> Riders { get; set; }
        public ObservableCollection<Horse> Horses { get; set; }
        public ObservableCollection<Timestamp> Timestamps { get; set; }
        public List<Rider> RidersOrdered { get; set; }
        public List<Horse> HorsesOrdered { get; set; }


        public Tournament()
        {
            // Every construction overwrites Instance, including objects the data layer
            // materializes, so it refers to the most recently created tournament.
            Instance = this;
            Settings = new TournamentSettings();
            Classes = new ObservableCollection<Class>();
            Riders = new ObservableCollection<Rider>();
            Horses = new ObservableCollection<Horse>();
            Timestamps = new ObservableCollection<Timestamp>();
        }

        public static Tournament Instance { get; set; }

        public void Initialize()
        {
            // Replaces the collection with a new one ordered by ascending Time.Value. This
            // auto-property raises no change notification.
            Timestamps = new ObservableCollection<Timestamp>(Timestamps.ToList().OrderBy(t => t.Time.Value));
            SortRidersAndHorses();
        }

        public void SortRidersAndHorses()
        {
            // These lists are snapshots: riders or horses added later are missing until this
            // method runs again.
            RidersOrdered = new List<Rider>(Riders.OrderBy(c => c.Name));
            HorsesOrdered = new List<Horse>(Horses.OrderBy(h => h.Name));

            OnPropertyChanged("RidersOrdered");
            OnPropertyChanged("HorsesOrdered");
        }

        public Class SelectedClass
        {
            get
            {
                return selectedClass;
            }

            set
            {
                selectedClass = value;
                OnPropertyChanged("SelectedClass");
            }
        }

        /// <summary>
        /// Not mapped to the database, so the previously selected competitor is kept only in
        /// memory.
        /// </summary>
        [NotMapped]
        public RoundCompetitor PreviousSelectedCompetitor
        {
            get;
            set;
        }
        internal RoundCompetitor currentSelectedCompetitor;
        public event EventHandler<CompetitorStagedEventArgs> CompetitorStaged;
        internal void OnCompetitorStaged(RoundCompetitor selectedCompetitor)
        {
            Events.OnEvent(this.CompetitorStaged, this, new CompetitorStagedEventArgs() { Competitor = selectedCompetitor});
        }

        public event EventHandler<RoundUpdatedEventArgs> RoundUpdated;
        internal void OnRoundUpdated(Round round)
        {
            Events.OnEvent(this.RoundUpdated, this, new RoundUpdatedEventArgs() { Round = round });
        }
    }

    public class CompetitorStagedEventArgs: EventArgs
    {
        private RoundCompetitor competitor;

        public RoundCompetitor Competitor { get => competitor; set => competitor = value; }
    }
}
