using System;
using System.Windows.Input;

namespace ShowJumping.Timing
{
    /// <summary>
    /// Turns a key press into the keyboard meaning bound to it in the program's command bindings
    /// (App.CommandBindings, edited through Extras, Keyboard bindings).
    /// </summary>
    public class KeyboardCommandSupervisor
    {
        private readonly evdaro.Settings.CommandBindings bindings;

        public KeyboardCommandSupervisor(evdaro.Settings.CommandBindings bindings)
        {
            this.bindings = bindings;
        }

        /// <summary>
        /// The meaning whose key and modifiers match the press; a modifier key bound on its own
        /// (LeftShift, RightAlt) matches whatever modifiers it sets. Otherwise defaultMeaning.
        /// </summary>
        public KeyboardMeanings GetCommand(KeyEventArgs e, KeyboardMeanings defaultMeaning)
        {
            Key key = e.Key == Key.System ? e.SystemKey : e.Key;
            ModifierKeys modifiers = Keyboard.Modifiers;
            bool isModifierKey = key == Key.LeftShift || key == Key.RightShift || key == Key.LeftCtrl || key == Key.RightCtrl || key == Key.LeftAlt || key == Key.RightAlt;

            foreach (evdaro.Settings.CommandBinding binding in bindings.Bindings)
            {
                if (binding.Key != Key.None && binding.Key == key && (isModifierKey || binding.Modifiers == modifiers)
                    && Enum.TryParse(binding.Meaning, out KeyboardMeanings meaning))
                {
                    return meaning;
                }
            }
            return defaultMeaning;
        }
    }
}
