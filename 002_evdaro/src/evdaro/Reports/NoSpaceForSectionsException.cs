using System;

namespace evdaro.Reports
{
    /// <seealso cref="System.Exception" />
    public class NoSpaceForSectionsException : Exception
    {
        /// <summary>
        /// The sections needed
        /// </summary>
        public int SectionsNeeded;
        /// <summary>
        /// Initializes a new instance of the <see cref="NoSpaceForSectionsException"/> class.
        /// </summary>
        /// <param name="sectionsNeeded">The sections needed.</param>
        public NoSpaceForSectionsException(int sectionsNeeded)
        {
            // SectionsNeeded holds the count given by the thrower, for the handler to read.
            SectionsNeeded = sectionsNeeded;
        }
    }

}
