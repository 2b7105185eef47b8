namespace evdaro.Wpf
{
    /// <summary>
    /// The root of the program's docked windows: a pane that evdaro.Wpf.DockingManager shows,
    /// restores by its Name and closes (raising Closing).
    /// </summary>
    public class WindowBase : AvalonDock.DockableContent
    {
        public WindowBase()
        {
            // Layouts are saved and matched by Name, and DockingManager looks a pane up by its
            // type's simple name.
            Name = GetType().Name;
        }
    }
}
