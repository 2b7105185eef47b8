namespace evdaro.Assorted
{
    /// <summary>
    /// A listener for keys pressed outside the program's windows; the timing program's main window
    /// keeps a field of this type and never creates one.
    /// </summary>
    public class KeyboardListener
    {
    }
}
