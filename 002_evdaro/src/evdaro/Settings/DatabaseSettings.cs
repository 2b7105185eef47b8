using System;

namespace evdaro.Settings
{
    /// <summary>
    /// Base of settings kept in the database as columns of their owner (complex types), beside
    /// <see cref="XMLSettings"/> for settings kept in an XML file.
    /// </summary>
    [Serializable]
    public class DatabaseSettings
    {
    }
}
