using System;
using System.Collections.Generic;

namespace Screens.Exchange.Packets
{
    /// <summary>
    /// Packets handled one after the other, in this order.
    /// </summary>
    [Serializable]
    public class BatchPacket
    {
        public List<object> Packets { get; set; } = new List<object>();
    }

    /// <summary>
    /// The packets that follow are held until an EndBatchPacket.
    /// </summary>
    [Serializable]
    public class BeginBatchPacket
    {
    }

    [Serializable]
    public class EndBatchPacket
    {
    }
}
