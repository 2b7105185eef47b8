/*
 * Holds one competitor's result at one course obstacle. Setting valid jumps, invalid jumps or a
 * manual score recomputes Score and then asks the owning round competitor to update its totals.
 */
using evdaro.Application;
using evdaro.Competition;

namespace ShowJumping.Timing.Competition
{
	// parent class: RoundCompetitor
	public class Obstacle : BindableBase
	{
		private int validJumps;
		private int invalidJumps;
		private decimal score;
		/// <summary>
		/// Null means no manual score, so the computed score applies.
		/// </summary>
		private decimal? manualScore = null;

		#region db properties

		public int Id { get; set; }

		public RoundCompetitor RoundCompetitor { get; set; }

		public RoundObstacle RoundObstacle { get; set; }

		public int ValidJumps
		{
			get
			{
				return validJumps;
			}

			set
			{
				validJumps = value;
				Update();
				OnPropertyChanged("ValidJumps");
			}
		}

		public int InvalidJumps
		{
			get
			{
				return invalidJumps;
			}

			set
			{
				invalidJumps = value;
				Update();
				OnPropertyChanged("InvalidJumps");
			}
		}

		/// <summary>
		/// total jumps (incl knockdown and multiple)
		/// </summary>
		public int TotalJumps
		{
			get { return validJumps + invalidJumps; }
		}

		public decimal Score
		{
			get
			{
				return score;
			}
			set
			{
				score = value;
				OnPropertyChanged("Score");
			}
		}

		public decimal? ManualScore
		{
			get
			{
				return manualScore;
			}
			set
			{
				manualScore = value;
				OnPropertyChanged("ManualScore");
				Update();			
			}
		}

		private void Update()
		{
			// Without an owning round competitor nothing is recomputed, and Score keeps its stored
			// value.
			if (this.RoundCompetitor == null)
			{
				return;
			}

			// A manual score overrides the computed one. Otherwise the score is valid jumps times
			// the obstacle's default value, so 3 jumps at 10 give 30. Invalid jumps never add to
			// the score but still trigger the recompute.
			Score = manualScore != null ? (decimal)manualScore : validJumps * this.RoundObstacle.DefaultValue;
			this.RoundCompetitor.Update();
		}

		#endregion db properties

		public override string ToString()
		{
			return RoundObstacle.ToString() + " -> " + score.ToString();
		}
	}
}
