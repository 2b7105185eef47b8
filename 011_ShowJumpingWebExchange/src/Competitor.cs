/*
 * A serializable base for start list, result list, team result list and current rider entries. It
 * holds start and head numbers, rider, horse, nation and team, all as strings.
 */
using System;

namespace ShowJumping.Web.Exchange
{
    [Serializable]
    public class Competitor
    {
        public string Bib { get; set; } // start number
        public string HeadNr { get; set; } // head number
        public string Rider { get; set; } // Athlete
        public string RiderCode { get; set; } // Diciplin code
        public string Horse { get; set; } // Equidie
        public string HorseDescendant { get; set; } // Ascendent, Father*Mother
        public string Nation { get; set; }
        public string Team { get; set; }

        public Competitor()
        {
            
        }
    }
}
