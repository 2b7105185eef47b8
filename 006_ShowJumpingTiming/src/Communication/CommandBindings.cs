using System.Collections.Generic;
using System.Windows.Input;
using evdaro.Settings;
using CommandBinding = evdaro.Settings.CommandBinding;

namespace ShowJumping.Timing.Communication
{
    /// <summary>
    /// Supplies the default and the complete set of keyboard bindings to the shared settings base;
    /// saved overrides are loaded through the file handed to the constructor.
    /// </summary>
    public class CommandBindings : evdaro.Settings.CommandBindings
    {
        public CommandBindings(string filename)
        {
            Initialize(filename);
        }

        /// <summary>
        /// One meaning may appear more than once to get several keys, for example StartStop is only
        /// on Insert while Plus is on both Add and OemPlus.
        /// </summary>
        protected override List<CommandBinding> GetDefaultBindings()
        {
            // Important: Don't set a default binding for ClassifyAllCommand. This binding is reserved for the
            // 0 key on the numeric keypad. Sadly, WPF does not differentiate the keypad from the regular number row. The only
            // way to distinguish them is by comparing the key args NativeKeyCode to the VK code of 0 on the numpad - which
            // might vary between keyboard manufacturers...
            // Important #2: Don't change the key bindings here. Instead change them by overriding default bindings from Settings.sqlite.

            return new List<CommandBinding>
                   {
                       new CommandBinding(KeyboardMeanings.StartStop, Key.Insert),
                       new CommandBinding(KeyboardMeanings.ManualHigherTime, ModifierKeys.Control, Key.NumPad1),
                       new CommandBinding(KeyboardMeanings.ManualLowerTime, ModifierKeys.Control, Key.NumPad3),
                       new CommandBinding(KeyboardMeanings.Raw, Key.NumPad5),
                       new CommandBinding(KeyboardMeanings.NumberKeypad_0.ToString(), Key.NumPad0),
                       new CommandBinding(KeyboardMeanings.BuzzerAlarm, Key.LeftShift),
                       new CommandBinding(KeyboardMeanings.BuzzerAlarm, Key.RightShift),
                       new CommandBinding(KeyboardMeanings.ManualRunningTime, Key.LeftAlt),
                       new CommandBinding(KeyboardMeanings.ManualRunningTime, Key.RightAlt),
                       new CommandBinding(KeyboardMeanings.TimeEditNetTime, Key.NumPad4),
                       new CommandBinding(KeyboardMeanings.TimeEditNetTime, Key.NumPad6),
                       new CommandBinding(KeyboardMeanings.TimeEditPenalty, Key.NumPad7),
                       new CommandBinding(KeyboardMeanings.TimeEditPenalty, Key.NumPad9),
                       new CommandBinding(KeyboardMeanings.PenaltyMode_RFRS, ModifierKeys.Control, Key.NumPad4),
                       new CommandBinding(KeyboardMeanings.PenaltyMode_RFRS, ModifierKeys.Control, Key.NumPad6),
                       new CommandBinding(KeyboardMeanings.PenaltyMode_OMEGA, ModifierKeys.Control, Key.NumPad7),
                       new CommandBinding(KeyboardMeanings.PenaltyMode_OMEGA, ModifierKeys.Control, Key.NumPad9),
                       new CommandBinding(KeyboardMeanings.ElementShow, ModifierKeys.Control, Key.NumPad8),
                       new CommandBinding(KeyboardMeanings.ElementNext, ModifierKeys.Control, Key.NumPad2),
                       new CommandBinding(KeyboardMeanings.Plus, Key.Add),
                       new CommandBinding(KeyboardMeanings.Plus, Key.OemPlus),
                       new CommandBinding(KeyboardMeanings.Minus, Key.Subtract),
                       new CommandBinding(KeyboardMeanings.Alt_5, ModifierKeys.Alt, Key.NumPad8),
                       new CommandBinding(KeyboardMeanings.ClassifyAll_OK, ModifierKeys.Alt, Key.NumPad2),
                       new CommandBinding(KeyboardMeanings.AlarmClock, ModifierKeys.Control, Key.F12),
                       new CommandBinding(KeyboardMeanings.EntryListWindow, ModifierKeys.Control, Key.E),
                       new CommandBinding(KeyboardMeanings.ClassesWindow, ModifierKeys.Control, Key.P),
                       new CommandBinding(KeyboardMeanings.TimingResultlistWindow, ModifierKeys.Control, Key.R),
                       new CommandBinding(KeyboardMeanings.HorseRankingWindow, ModifierKeys.Control, Key.H),
                       new CommandBinding(KeyboardMeanings.RoundsWindow, ModifierKeys.Control, Key.N),
                       new CommandBinding(KeyboardMeanings.WriteBackResultsWindow, ModifierKeys.Control, Key.W),
                       new CommandBinding(KeyboardMeanings.ComputerSettingsWindow, ModifierKeys.Control, Key.Space),
                       new CommandBinding(KeyboardMeanings.IntermediaryTimeWindow, ModifierKeys.Control, Key.T),
                       new CommandBinding(KeyboardMeanings.SyncClock, ModifierKeys.Control, Key.F11),
                       new CommandBinding(KeyboardMeanings.SyncClockWithTimy, ModifierKeys.Control, Key.F4),
                       new CommandBinding(KeyboardMeanings.Timy_Display_Toggle, ModifierKeys.Control, Key.Home)
                   };
        }

        protected override List<CommandBinding> GetAllBindings()
        {
            List<CommandBinding> bindings = new List<CommandBinding>();

            foreach (KeyboardMeanings meaning in KeyboardMeanings.GetValues(typeof(KeyboardMeanings)))
            {
                // ClassifyOne is left out, so it never shows up among the bindable meanings; every
                // other enum value gets one unbound entry.
                if (meaning != KeyboardMeanings.ClassifyOne)
                {
                    bindings.Add(new CommandBinding(meaning));
                }
            }

            return bindings;
        }
    }
}
