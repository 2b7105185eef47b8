using System.ComponentModel;

namespace evdaro.Settings
{
    /// <summary>
    /// Shows a settings object of type T in a property grid as a line (its ToString) that opens
    /// to its own properties.
    /// </summary>
    public class ExpandableConverter<T> : ExpandableObjectConverter
    {
    }
}
