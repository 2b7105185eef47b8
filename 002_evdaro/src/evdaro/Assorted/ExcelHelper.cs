using System;
using System.Globalization;
using C1.WPF.Excel;

namespace evdaro.Assorted
{
    /// <summary>
    /// Reads numbers from cell or text values: whole numbers, and decimals cut to their whole part
    /// ("12.0" from a spreadsheet gives 12). Empty or non-numeric text gives 0.
    /// </summary>
    public static class ExcelHelper
    {
        public static int GetInt(XLCell cell)
        {
            return GetInt(cell?.Value);
        }

        /// <summary>
        /// The cell's value as text ("" for an empty cell); numbers in invariant form, 12.0 as "12".
        /// </summary>
        public static string GetString(XLCell cell)
        {
            return cell?.Value == null ? "" : Convert.ToString(cell.Value, CultureInfo.InvariantCulture);
        }

        public static int GetInt(object value)
        {
            if (value == null)
                return 0;
            if (value is IConvertible && !(value is string))
                return (int)Convert.ToDecimal(value, CultureInfo.InvariantCulture);
            decimal number;
            return decimal.TryParse(value.ToString().Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out number) ? (int)number : 0;
        }
    }
}
