// Stand-in for the ComponentOne FlexGrid control (C1.Win.C1FlexGrid). evdaro.UserInterface.HighDpi
// names the type only and calls none of its members, so this is a plain Windows Forms control.
namespace C1.Win.C1FlexGrid
{
    public class C1FlexGrid : System.Windows.Forms.Control
    {
    }
}
