using System;
using System.Collections.Generic;

namespace Screens.Exchange.Packets
{
    /// <summary>
    /// Asks the server for a picture of what it shows.
    /// </summary>
    [Serializable]
    public class RequestPreviewPacket
    {
    }

    /// <summary>
    /// The server's answer to a RequestPreviewPacket: the render window as a PNG image.
    /// </summary>
    [Serializable]
    public class PreviewPacket
    {
        public byte[] Image { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }

    /// <summary>
    /// Asks the server for the layout files it has.
    /// </summary>
    [Serializable]
    public class RequestRenderLayoutsOnDiskPacket
    {
    }

    /// <summary>
    /// The layout files (*.xaml) in the server's layouts folder, relative to that folder.
    /// </summary>
    [Serializable]
    public class RenderLayoutsOnDiskPacket
    {
        public List<string> Layouts { get; set; } = new List<string>();
    }
}
