/*
 * Abstract base for entrants holding a bib, a rider and a horse. Changes to the rider or horse
 * raise property-change notices; bib changes do not.
 */
using evdaro.Application;

namespace ShowJumping.Timing.Competition
{
	public abstract class Competitor : BindableBase
	{
		public int Bib { get; set; }

		protected Rider rider;

		public Rider Rider
		{
			get { return rider; }
			set
			{
				rider = value;
				OnPropertyChanged("Rider");
			}
		}

		protected Horse horse;

		public Horse Horse
		{
			get { return horse; }
			set
			{
				horse = value;
				OnPropertyChanged("Horse");
			}
		}
	}
}
