namespace Screens.Exchange.Packets
{
    /// <summary>
    /// The text protocol of the server's text port: one line holds one or more packets separated
    /// by the character U+0004; the fields of a packet are separated by Item. The command (first
    /// field) is compared in upper case.
    /// </summary>
    public static class TextPackets
    {
        public const string Item = "|";

        /// <summary>PlayLayout|file|layout name: loads the layout.</summary>
        public const string PlayLayout = "PLAYLAYOUT";

        /// <summary>PlayLayoutInstantly|file|layout name: loads and shows the layout.</summary>
        public const string PlayLayoutInstantly = "PLAYLAYOUTINSTANTLY";

        /// <summary>Show|layout name.</summary>
        public const string Show = "SHOW";

        /// <summary>SetProperty|layout name|element.Property|value|value type.</summary>
        public const string SetProperty = "SETPROPERTY";

        /// <summary>CallMethod|layout name|element.Method|parameter type|argument|...</summary>
        public const string CallMethod = "CALLMETHOD";

        /// <summary>UnloadLayout|layout name (empty: all).</summary>
        public const string UnloadLayout = "UNLOADLAYOUT";

        public const string UnloadAll = "UNLOADALL";
    }
}
