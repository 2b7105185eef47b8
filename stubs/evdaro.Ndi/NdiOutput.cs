// Stand-in for the NDI video output of the screens server (evdaro.Ndi over the NDI SDK, which no
// package registry serves). It keeps the frame size the render window takes when an output is
// open; it sends nothing.
namespace evdaro.Ndi
{
    public class NdiOutput
    {
        public NdiOutput(string name, int frameWidth, int frameHeight)
        {
            Name = name;
            FrameWidth = frameWidth;
            FrameHeight = frameHeight;
        }

        public string Name { get; }

        public int FrameWidth { get; }

        public int FrameHeight { get; }
    }
}
