using System;
using System.Collections.Generic;

namespace Screens.Exchange.Packets
{
    /// <summary>
    /// Layouts shown in turn, over and over, until another layout is loaded.
    /// </summary>
    [Serializable]
    public class SequencePacket
    {
        public string SequenceName { get; set; }
        public List<SequenceLayout> Layouts { get; set; } = new List<SequenceLayout>();
    }

    /// <summary>
    /// One layout of a sequence: it gives way to the next one after SecondsElapsed seconds or once
    /// its elements have finished CountFinished times.
    /// </summary>
    [Serializable]
    public class SequenceLayout
    {
        public string Filename { get; set; }
        public string LayoutName { get; set; }
        public List<SetPropertyPacket> Properties { get; set; } = new List<SetPropertyPacket>();
        public int? SecondsElapsed { get; set; }
        public int? CountFinished { get; set; }
    }
}
