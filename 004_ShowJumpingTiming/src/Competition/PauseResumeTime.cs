/*
 * Holds one pause and resume pair for a round competitor, both starting at Time.Zero. Setting
 * either time raises a change notification and asks the competitor to update.
 */
using evdaro.Application;
using evdaro.Competition;
using System.ComponentModel.DataAnnotations.Schema;

namespace ShowJumping.Timing.Competition
{

    [Table("PauseResumeTimes")]
    public class PauseResumeTime : BindableBase
    {

        public int Id { get; set; }

        public RoundCompetitor Competitor { get; set; }

        private Time pause = Time.Zero;
        private Time resume = Time.Zero;

        public Time Pause { get => pause; set {
                pause = value;
                OnPropertyChanged("Pause");
                Update();
            } }

        public Time Resume { get => resume; set {
                resume = value;
                OnPropertyChanged("Resume");
                Update();
            }
        }

        public PauseResumeTime()
        {
        }

        public PauseResumeTime(RoundCompetitor competitor)
        {
            Competitor = competitor;
        }

        private void Update()
        {
            if (Competitor == null)
            {
                return;
            }
           
            Competitor.Update();
        }

        public Time PauseRuntime
        {
            get
            {
                // Pause 10 and Resume 25 give 15. If the resume is not later than the pause, or no
                // pause has been recorded, the result is zero.
                if (Resume > Pause && Pause.Value > 0)
                {
                    return Resume.Subtract(Pause);
                }

                return Time.Zero;
            }
        }

        public bool IsPaused
        {
            get
            {
                // Paused means a pause is recorded and the resume time is still earlier, as with
                // Pause 10 and Resume 0.
                return Pause.Value > 0 && Resume.Value < Pause.Value;
            }
        }

        public bool IsResumed
        {
            get
            {
                // Resumed only needs the resume to be later than the pause, so Pause 0 with Resume
                // 5 also counts as resumed.
                return Resume.Value > pause.Value;
            }
        }
    }
}
