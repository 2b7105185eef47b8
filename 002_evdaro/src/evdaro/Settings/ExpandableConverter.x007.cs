// Smallest form of evdaro.Settings.ExpandableConverter<T> that 007's settings name; the evdaro core
// task owns evdaro.Settings: where it writes the full type, this file goes.
using System.ComponentModel;

namespace evdaro.Settings
{
    /// <summary>Shows settings of type T as an expandable node in property grids.</summary>
    public class ExpandableConverter<T> : ExpandableObjectConverter
    {
    }
}
