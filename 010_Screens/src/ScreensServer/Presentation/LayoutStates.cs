namespace ScreensServer.Presentation
{
    /// <summary>
    /// Life of a RenderLayout, in this order.
    /// </summary>
    public enum LayoutStates
    {
        None,
        Loaded,
        Shown,
        Hiding,
        Unloaded,
    }
}
