/*
 * Horse entity stored in the Horses table. The constructor sets all text fields to empty strings
 * so display and export see no nulls, and ToRideExchange copies the entity into the exchange
 * model.
 */
using System.ComponentModel.DataAnnotations.Schema;
using evdaro.Application;
using ShowJumping.Timing.Exchange;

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
			// Shows the head number and the name, for example "#12 - Name".
			return "#" + HeadNr + " - " + Name;
		}

		public ShowJumping.Timing.Exchange.Horse ToRideExchange()
		{
			// Copies RideId and the text fields; Id and Code are not carried over.
			return new ShowJumping.Timing.Exchange.Horse()
			{
				RideId = this.RideId,
				Name = this.Name,
				Descendant = this.Descendant,
				HeadNr = this.HeadNr,
				Owner = this.Owner,
			};
		}
	}
}
