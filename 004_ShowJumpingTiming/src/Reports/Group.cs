/*
 * Holds a pair of strings, a left and a right value, both set by the constructor and writable
 * afterwards through their properties.
 */
namespace ShowJumping.Timing.Reports
{
    public class Group
    {
        private string left;
        private string right;

        public string Left
        {
            get { return left; }
            set { left = value; }
        }
        
        public string Right
        {
            get { return right; }
            set { right = value; }
        }

        public Group(string left, string right)
        {
            Left = left;
            Right = right;
        }
    }
}
