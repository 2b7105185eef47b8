/*
 * Each constant's value is its own name through nameof, so a mistyped key fails to compile.
 * Renaming a constant renames the key too, and the resource entry must then be renamed to match.
 */
namespace ShowJumping.Timing
{
    /// <summary>
    /// Localization keys of the timing view's messages, prompts and device-printer lines.
    /// </summary>
    public static class StringsProcessed
    {
        /// <summary>
        /// nameof gives only the bare member name, e.g. "ClearAllTiming", with no class or
        /// namespace in front.
        /// </summary>
        public const string AutomaticallyStopRiderByTimeLimit = nameof(AutomaticallyStopRiderByTimeLimit);
        public const string ClearAllFaultsPenaltyPoints = nameof(ClearAllFaultsPenaltyPoints);
        /// <summary>
        /// Each confirmation key pairs with the action key above it: one text names the action, the
        /// other asks to confirm it.
        /// </summary>
        public const string ClearAllFaultsPenaltyPointsConfirmation = nameof(ClearAllFaultsPenaltyPointsConfirmation);
        public const string ClearAllTiming = nameof(ClearAllTiming);
        public const string ClearAllTimingConfirmation = nameof(ClearAllTimingConfirmation);
        public const string HundredsRuntimeInput = nameof(HundredsRuntimeInput);
        public const string MacthPoints = nameof(MacthPoints);
        public const string MacthPointsInput = nameof(MacthPointsInput);
        /// <summary>
        /// The printer keys match timing events one to one: start, finish, pause, resume, countdown
        /// start, countdown pause and countdown resume, plus the clears of start, finish and
        /// countdown start.
        /// </summary>
        public const string PrinterClearCountdownStart = nameof(PrinterClearCountdownStart);
        public const string PrinterClearFinish = nameof(PrinterClearFinish);
        public const string PrinterClearStart = nameof(PrinterClearStart);
        public const string PrinterCountdownPause = nameof(PrinterCountdownPause);
        public const string PrinterCountdownResume = nameof(PrinterCountdownResume);
        public const string PrinterCountdownStart = nameof(PrinterCountdownStart);
        public const string PrinterFinish = nameof(PrinterFinish);
        public const string PrinterPause = nameof(PrinterPause);
        public const string PrinterResume = nameof(PrinterResume);
        public const string PrinterStart = nameof(PrinterStart);
    }
}
