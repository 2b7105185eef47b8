/*
 * Kinds of log entries; Info is another name for Information.
 */
namespace evdaro.Logging
{
    public enum LogTypes
    {
        Information,
        Info = Information,
        Success,
        Warning,
        Error,
        Exception
    }
}
