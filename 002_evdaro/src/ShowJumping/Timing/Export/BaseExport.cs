/*
 * Base class for exporters that holds the database context derived exporters share for reading
 * data.
 */
using ShowJumping.Timing.Competition;
using ShowJumping.Timing.RuleTemplates;

namespace ShowJumping.Timing.Export
{
    public class BaseExport
    {
        protected DatabaseContext database;

        public BaseExport(DatabaseContext database) 
        {
            this.database = database;
        }
    }
}
