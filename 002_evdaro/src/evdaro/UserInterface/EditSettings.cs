namespace evdaro.UserInterface
{
    /// <summary>
    /// The settings dialog of a class, a round or a competition: the object is edited in place.
    /// </summary>
    public class EditSettings : GenericSettingsWindow
    {
        public EditSettings(object settings)
            : this(null, settings)
        {
        }

        public EditSettings(string name, object settings)
            : base(name, settings, null)
        {
        }

        /// <summary>Shows the dialog for the object and returns when it is closed.</summary>
        public static bool? ShowDialog(object settings)
        {
            return new EditSettings(settings).ShowDialog();
        }
    }
}
