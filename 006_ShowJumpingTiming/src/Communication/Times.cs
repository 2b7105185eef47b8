namespace ShowJumping.Timing
{
    /// <summary>Waits of the D-Line forwarding to the timing device, in seconds.</summary>
    internal static class Times
    {
        /// <summary>How long a request to enable the forwarding waits for its answer before warning.</summary>
        public const double DlineRequestTimeOut = 10;

        /// <summary>After this long without an answer the next queued line goes out anyway.</summary>
        public const double SerialDlineReconnectSeconds = 2;

        public const double UsbDlineReconnectSeconds = 2;
    }
}
