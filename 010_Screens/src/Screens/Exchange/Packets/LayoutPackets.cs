using System;
using System.Collections.Generic;

namespace Screens.Exchange.Packets
{
    /// <summary>
    /// Sets a property of an element of a loaded layout; an empty ElementName means the layout
    /// itself.
    /// </summary>
    [Serializable]
    public class SetPropertyPacket
    {
        public string LayoutName { get; set; }
        public string ElementName { get; set; }
        public string PropertyName { get; set; }
        public object Value { get; set; }
    }

    /// <summary>
    /// Calls a public method of an element of a loaded layout with these argument values.
    /// </summary>
    [Serializable]
    public class CallMethodPacket
    {
        public string LayoutName { get; set; }
        public string ElementName { get; set; }
        public string MethodName { get; set; }
        public object[] Values { get; set; }
    }

    /// <summary>
    /// Loads the XAML file under the unique layout name; the properties and methods are applied
    /// right after the load.
    /// </summary>
    [Serializable]
    public class LoadLayoutPacket
    {
        public string Filename { get; set; }
        public string LayoutName { get; set; }
        public List<SetPropertyPacket> Properties { get; set; } = new List<SetPropertyPacket>();
        public List<CallMethodPacket> Methods { get; set; } = new List<CallMethodPacket>();
    }

    /// <summary>
    /// Loads the layout and shows it at once.
    /// </summary>
    [Serializable]
    public class LoadAndShowLayoutPacket : LoadLayoutPacket
    {
    }

    [Serializable]
    public class ShowLayoutPacket
    {
        public string LayoutName { get; set; }

        /// <summary>
        /// The other layouts are unloaded once this one is shown.
        /// </summary>
        public bool ShouldBeOnlyLayout { get; set; }
    }

    /// <summary>
    /// Unloads the named layout; an empty name unloads all.
    /// </summary>
    [Serializable]
    public class UnloadLayoutPacket
    {
        public string LayoutName { get; set; }
    }

    [Serializable]
    public class UnloadAllLayoutsPacket
    {
    }

    /// <summary>
    /// Sets the data context of a layout to an object with these properties.
    /// </summary>
    [Serializable]
    public class SetDataContextPropertyPacket
    {
        public string LayoutName { get; set; }
        public Dictionary<string, object> Dictionary { get; set; }
    }

    /// <summary>
    /// Brightness of the render window, 0 (black) to 1 (full).
    /// </summary>
    [Serializable]
    public class ChangeBrightnessPacket
    {
        public double Brightness { get; set; } = 1;
    }
}
