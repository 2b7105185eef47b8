/*
 * A start list entry that adds an integer start position and an IsStaged flag to the competitor
 * identity.
 */
using System;

namespace ShowJumping.Web.Exchange
{
    [Serializable]
    public class StartlistCompetitor : Competitor
    {
        public int StartPosition { get; set; }
        public bool IsStaged { get; set; }

        public StartlistCompetitor()
        {
            
        }
    }
}
