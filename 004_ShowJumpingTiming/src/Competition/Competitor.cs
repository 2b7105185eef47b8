/*
 * Abstract base for entries that pair a bib number with a rider and a horse. The Rider and Horse
 * setters raise property-change notifications, while Bib does not.
 */
using evdaro.Application;

namespace ShowJumping.Timing.Competition
{
    public abstract class Competitor : BindableBase
    {

        protected Rider rider;
        protected Horse horse;

        public int Bib { get; set; }
        
        public Rider Rider { get => rider; set {
                rider = value;
                OnPropertyChanged("Rider");
            } }
        
        public Horse Horse { get => horse; set {
                horse = value;
                OnPropertyChanged("Horse");
            }
        }

    }
}
