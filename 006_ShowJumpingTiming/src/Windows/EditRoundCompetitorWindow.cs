using ShowJumping.Timing.Competition;

namespace ShowJumping.Timing.Windows
{
    /// <summary>
    /// Edits one competitor of a round in place (start list, result list and total result list
    /// open it with the selected competitor); its XAML was not in the first commit, so the
    /// competitor is shown in the evdaro settings grid.
    /// </summary>
    public class EditRoundCompetitorWindow : evdaro.UserInterface.EditSettings
    {
        public EditRoundCompetitorWindow(RoundCompetitor roundCompetitor)
            : base(roundCompetitor?.ToString(), roundCompetitor)
        {
        }
    }
}
