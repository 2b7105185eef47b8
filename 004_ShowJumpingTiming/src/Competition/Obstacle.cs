/*
 * Records one competitor's jumps at one course obstacle, along with the score earned there.
 * Changing the jump counts or the manual score recomputes Score and then asks the owning
 * RoundCompetitor to update, so the totals follow each edit.
 */
using evdaro.Application;

namespace ShowJumping.Timing.Competition
{
    public class Obstacle : BindableBase
    {
        private int validJumps;
        private int invalidJumps;
        private decimal score;
        private decimal? manualScore;

        public int Id { get; set; }

        public RoundCompetitor RoundCompetitor { get; set; }
        public RoundObstacle RoundObstacle { get; set; }

        public int ValidJumps { get => validJumps; set {
                validJumps = value;
                Update();
                OnPropertyChanged("ValidJumps");
            } }

        public int InvalidJumps { get => invalidJumps; set {
                invalidJumps = value;
                Update();
                OnPropertyChanged("InvalidJumps");
            }
        }

        public int TotalJumps
        {
            get
            {
                return validJumps + invalidJumps;
            }
        }

        public decimal Score {
            get => score;
            set {
                score = value;
                OnPropertyChanged("Score");
            }
        }

        public decimal? ManualScore { get => manualScore; set {
                manualScore = value;
                OnPropertyChanged("ManualScore");
                Update();
            } }


        /// <summary>
        /// Without an owning competitor nothing is recomputed. With one, RoundObstacle must be set
        /// as well.
        /// </summary>
        private void Update()
        {
            if (RoundCompetitor == null)
            {
                return;
            }

            // A manual score overrides the count. Three valid jumps with DefaultValue 2 give 6,
            // but a ManualScore of 5 gives 5, and setting ManualScore back to null restores 6.
            // Invalid jumps count only toward TotalJumps.
            Score = manualScore ?? (validJumps * RoundObstacle.DefaultValue);
            RoundCompetitor.Update();
        }

        public override string ToString()
        {
            return RoundObstacle + " -> " + score;
        }
    }
}
