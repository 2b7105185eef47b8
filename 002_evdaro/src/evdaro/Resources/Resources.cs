/*
 * Supplies a fixed English message for when the docking panel is given something other than a user
 * control.
 */
namespace evdaro.Resources
{
    /// <summary>Texts of the docking panel.</summary>
    public static class Resources
    {
        public static string BecauseTheUsercontrolsAre_NotSupported
        {
            // The text is a literal, so the current UI culture does not change it.
            get { return "Only user controls can be shown in the docking panel; this type is not supported."; }
        }
    }
}
