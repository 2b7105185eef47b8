namespace evdaro.Application.Docking
{
    /// <summary>
    /// A user control that DockingPanel shows in a pane: its title, and the calls when the pane is
    /// opened and closed.
    /// </summary>
    public interface IDockingView
    {
        string Title { get; }

        void OnOpened();

        void OnClosed();
    }
}
