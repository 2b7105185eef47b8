/*
 * KeyboardCommandSupervisor turns a binding's stored meaning text into a member with
 * Enum.TryParse, so the member names are what saved bindings refer to.
 */
namespace ShowJumping.Timing
{
    /// <summary>The commands a key can be bound to (CommandBindings); the names are the binding keys.</summary>
    public enum KeyboardMeanings
    {
        /// <summary>
        /// None comes first, so it is the value 0 and the default of an unset meaning.
        /// </summary>
        None,
        /// <summary>
        /// Renaming a member makes Enum.TryParse fail for any binding that uses the old name, so
        /// that key falls back to the default meaning. Inserting a member shifts the numbers of
        /// those after it, but bindings stored by name are not affected.
        /// </summary>
        StartStop, ManualHigherTime, ManualLowerTime, Raw, NumberKeypad_0, BuzzerAlarm, ManualRunningTime,
        TimeEditNetTime, TimeEditPenalty, PenaltyMode_RFRS, PenaltyMode_OMEGA, ElementShow, ElementNext,
        Plus, Minus, Alt_5, ClassifyAll_OK, ClassifyOne, AlarmClock, EntryListWindow, ClassesWindow,
        TimingResultlistWindow, HorseRankingWindow, RoundsWindow, WriteBackResultsWindow, ComputerSettingsWindow,
        IntermediaryTimeWindow, SyncClock, SyncClockWithTimy, Timy_Display_Toggle,
        ActivateTiming, ArmStartFinish, AssignObstaclesManually, ClearAllTiming, ClearDisplay, CompetitorDisplay,
        ConfigureTimeCorrectionTiming, CorrectionMinus1Bib, CorrectionMinus1Second, CorrectionPlus1Bib,
        CorrectionPlus1Second, CountdownPauseResume, CountdownStart, DeactivateStartandTimingByReload,
        FalseImpulse, FaultsMax, FaultsMin, Finish, ManualCountdownStart, NextCompetitorAsStarted,
        NextCompetitorNoStart, NextHeat, OpenDatabase, PreviousHeat, Repeat, ResultlistDisplay, Start,
        StartlistDisplay, TimeCorrectionMax, TimeCorrectionMin, TimeDisplay, TimingDisplay, ToggleElimitation,
        ToggleFinished, ToggleImmediatePrint, ToggleInitialized, ToggleNoStart, ToggleRetired, ToggleStartFinish,
        ToggleStarted
    }
}
