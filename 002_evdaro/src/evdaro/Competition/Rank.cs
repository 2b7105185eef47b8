using System;

namespace evdaro.Competition
{
    /// <summary>
    /// Place of a competitor in a result list; Equal marks a place shared with another competitor.
    /// </summary>
    [Serializable]
    public class Rank
    {
        /// <summary>Appended to a shared place when it is shown; the timing program may clear it.</summary>
        public static string ExAequoSign { get; set; } = "=";

        public int Value { get; set; }

        public bool Equal { get; set; }

        public Rank()
        {
        }

        public Rank(Rank rank)
        {
            Value = rank.Value;
            Equal = rank.Equal;
        }

        /// <summary>
        /// The place, with the ex aequo sign when it is shared; no place (0 or int.MaxValue) shows empty.
        /// </summary>
        public override string ToString()
        {
            if (Value <= 0 || Value == int.MaxValue)
                return "";
            return Value + (Equal ? ExAequoSign : "");
        }
    }
}
