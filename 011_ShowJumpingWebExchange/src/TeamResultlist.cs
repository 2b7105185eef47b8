/*
 * A serializable team result list for one round. Entries stays null until it is assigned, because
 * the constructor sets nothing.
 */
using System;
using System.Collections.Generic;

namespace ShowJumping.Web.Exchange
{
    [Serializable]
    public class TeamResultlist
    {
        public string Round { get; set; }
        public List<TeamResultlistCompetitor> Entries { get; set; }

        public TeamResultlist()
        {

        }
    }
}
