/*
 * Base for import classes; keeps the given database context for subclasses.
 */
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
