/*
 * The exchange port as a const; dependent assemblies embed the value when compiled.
 */
namespace ShowJumping.Timing.Exchange
{
    public static class Communication
    {
        public const int ExchangePort = 6687;
    }
}
