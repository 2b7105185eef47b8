namespace ShowJumping.Timing
{
    /// <summary>
    /// The data the main window refreshes at the start in the edition without USB keys (where the
    /// DALDEMEX edition loads its key assignments). Nothing in the first commit says what it holds
    /// or where it comes from, so there is nothing to refresh.
    /// </summary>
    public class Skd
    {
        public void LiveUpdateSkdData()
        {
        }
    }
}
