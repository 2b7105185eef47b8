/*
 * Holds a pause and resume time pair for a round competitor. Changing either value notifies
 * listeners and asks the competitor to recompute.
 */
using System.ComponentModel.DataAnnotations.Schema;
using evdaro.Application;
using evdaro.Competition;

namespace ShowJumping.Timing.Competition
{
	[Table("PauseResumeTimes")]
	public class PauseResumeTime : BindableBase
	{
		public PauseResumeTime()
		{
		}

		public PauseResumeTime(RoundCompetitor competitor)
		{
			Competitor = competitor;
		}

		private void Update()
		{
			if (this.Competitor == null)
			{
				return;
			}

			this.Competitor.Update();
		}

		#region db properties

		public int Id { get; set; }

		public RoundCompetitor Competitor { get; set; }

		private Time pause = Time.Zero;

		public Time Pause
		{
			get
			{
				return pause;
			}
			set
			{
				pause = value;
				OnPropertyChanged("Pause");
				Update();
			}
		}

		private Time resume = Time.Zero;

		public Time Resume
		{
			get
			{
				return resume;
			}
			set
			{
				resume = value;
				OnPropertyChanged("Resume");
				Update();
			}
		}

		#endregion db properties

		public Time PauseRuntime
		{
			get
			{
				// Pause time only counts once a pause is set and resume is later than it: pause 40
				// and resume 55 give 15. Otherwise the result is zero.
				if (Resume > Pause && Pause.Value > 0)
					return Resume.Subtract(Pause);
				else
					return Time.Zero;
			}
		}

		public bool IsPaused
		{
			get
			{
				// Counts as paused while a pause is set and resume is not yet later than it.
				return Pause.Value > 0 && Resume.Value < Pause.Value;
			}
		}

		public bool IsResumed
		{
			get
			{
				return Resume.Value > pause.Value;
			}
		}
	}
}
