namespace ShowJumping.Timing.Windows
{
    /// <summary>
    /// The nations countdown dialog that the team window opens; neither its XAML nor its
    /// code-behind was in the first commit, so it is an empty dialog.
    /// </summary>
    public partial class NationsCountdownWindow : System.Windows.Window
    {
        public NationsCountdownWindow()
        {
            InitializeComponent();
        }
    }
}
