using evdaro.Serialization;
using System.IO;

namespace ShowJumping.Timing.Exchange
{
    /// <summary>
    /// Writes exchange objects as XML files with fixed names in a folder the caller gives.
    /// </summary>
    public static class SerializationHelper
    {
        /// <summary>
        /// Saves the competition to the specified folder.
        /// </summary>
        /// <param name="competition">Competition to save</param>
        /// <param name="folder">The folder.</param>
        /// <returns>Full path to file</returns>
        public static string SerializeToFile(Competition competition, string folder)
        {
            // The file name comes from RideId, so saving two competitions with the same id into
            // one folder overwrites the first file.
            return Serialize(competition, Path.Combine(folder, "Competition Id " + competition.RideId + ".rideCompetition"));
        }

        /// <summary>
        /// Saves the event to the specified folder.
        /// </summary>
        /// <param name="ev">Event to save</param>
        /// <param name="folder">The folder.</param>
        /// <returns>Full path to file</returns>
        public static string SerializeToFile(ShowJumping.Timing.Exchange.Event ev, string folder)
        {
            // Every event uses the same file name, so each save replaces the previous event file
            // in that folder.
            return Serialize(ev, Path.Combine(folder, "AllCompetitions.rideEvent"));
        }



        /// <summary>
        /// Serializes to file.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="filename">The filename.</param>
        /// <returns></returns>
        private static string Serialize(object obj, string filename)
        {
            // XmlSerialization is given the runtime object, so the derived types are written with
            // their extra lists.
            XmlSerialization.ToXml(obj, filename);
            // Returns the full path so callers can find the written file without building it
            // again.
            return filename;
        }
    }
}
