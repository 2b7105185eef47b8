/*
 * Horse entity stored in the Horses table, with identifying text fields and a conversion to the
 * exchange format.
 */
using evdaro.Application;
using ShowJumping.Timing.Exchange;
using System.ComponentModel.DataAnnotations.Schema;

namespace ShowJumping.Timing.Competition
{
    [Table("Horses")]
    public class Horse : BindableBase
    {

        public int Id { get; set; }
        public int RideId { get; set; }
        public string HeadNr { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string Descendant { get; set; }
        public string Owner { get; set; }

        /// <summary>
        /// All text fields start as empty strings, so none of them is null before it is set.
        /// </summary>
        public Horse()
        {
            Code = "";
            HeadNr = "";
            Name = "";
            Descendant = "";
            Owner = "";
        }

        public override string ToString()
        {
            // HeadNr "12" and Name "Ace" give "#12 - Ace".
            return "#" + HeadNr + " - " + Name;
        }

        public Exchange.Horse ToRideExchange()
        {
            // Only RideId and the descriptive fields are copied; Id and Code are not carried over.
            return new Exchange.Horse() {
                RideId = RideId,
                Name = Name,
                Descendant = Descendant,
                HeadNr = HeadNr,
                Owner = Owner
            };
        }
    }
}
