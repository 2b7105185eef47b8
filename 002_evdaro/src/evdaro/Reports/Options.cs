using evdaro.Competition;

namespace evdaro.Reports
{
    /// <summary>
    /// List Creation Options (used in several Nodes)
    /// </summary>
    public class Options 
    {
        /// <summary>
        /// The unofficial
        /// </summary>
        public bool Unofficial = false;
        /// <summary>
        /// The no logos
        /// </summary>
        public bool NoLogos = false;
       
        /// <summary>
        /// The user drawn
        /// </summary>
        public bool UserDrawn = false;
        
        /// <summary>
        /// The header line1
        /// </summary>
        public string HeaderLine1 = "";
        /// <summary>
        /// The header line2
        /// </summary>
        public string HeaderLine2 = "";
        /// <summary>
        /// The title
        /// </summary>
        public string Title = "";

        /// <summary>
        /// The autosize columns
        /// </summary>
        public bool AutosizeColumns = true;

    }
}
