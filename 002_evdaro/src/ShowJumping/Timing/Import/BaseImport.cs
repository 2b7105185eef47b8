/*
 * Stores the given competition database context in a protected field for derived import classes.
 */
using ShowJumping.Timing.Competition;
namespace ShowJumping.Timing.Import
{
	public class BaseImport
	{
		protected Competition.DatabaseContext database;
		public BaseImport(Competition.DatabaseContext database)
		{
			this.database = database;
		}
	}
}
