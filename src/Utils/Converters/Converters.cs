/*
 * Converters for XAML bindings: one shortens long text, one maps null or empty values to one of
 * two set values, and one flips booleans.
 */
using System.Globalization;

namespace MyExams.Utils.Converters
{
    public class TruncateConverter : IValueConverter
    {
        public int MaxLength { get; set; }

        public string Suffix { get; set; } = "";

        /// <summary>
        /// Cuts any string longer than MaxLength and then appends Suffix, so the result can exceed
        /// MaxLength. With MaxLength 5 and Suffix "...", "Chemistry" becomes "Chemi...", while a
        /// string of exactly 5 characters is returned as is. MaxLength must not be negative, or
        /// Substring throws.
        /// </summary>
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
            value is string text && text.Length > MaxLength ? text.Substring(0, MaxLength) + Suffix : value;

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    public class NullConverter : IValueConverter
    {
        public object? IsNullValue { get; set; }

        public object? IsNotNullValue { get; set; }

        /// <summary>
        /// An empty string counts as null, but whitespace does not: "" gives IsNullValue, while " "
        /// gives IsNotNullValue.
        /// </summary>
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
            value == null || value is string { Length: 0 } ? IsNullValue : IsNotNullValue;

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    public class InverseBoolConverter : IValueConverter
    {
        /// <summary>
        /// Non-bool values, null included, come back unchanged, and ConvertBack applies the same
        /// flip, so a two-way binding round-trips.
        /// </summary>
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => value is bool b ? !b : value;

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) => value is bool b ? !b : value;
    }
}
