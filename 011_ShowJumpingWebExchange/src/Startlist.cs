/*
 * A serializable start list for one round. Entries stays null until it is assigned, because the
 * constructor sets nothing.
 */
using System;
using System.Collections.Generic;

namespace ShowJumping.Web.Exchange
{
    [Serializable]
    public class Startlist
    {
        public string Round { get; set; }

        public List<StartlistCompetitor> Entries { get; set; }

        public Startlist()
        {

        }
    }
}
