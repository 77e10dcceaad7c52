/*
 * Converts between a ratio and its rounded percent text in the binding's culture, so 0.4 shows as
 * "40" and typed "40" returns 0.4. Math.Round rounds halves to even, so 0.125 shows as "12".
 */
#region

using System;
using System.Windows.Data;

#endregion

namespace ConverterPC.conv
{
    /// <summary>
    /// Shows a 0-1 ratio as whole percents 0-100, and takes percents back as the ratio
    /// </summary>
    internal class RatioPercentConverter : IValueConverter
    {
        public object Convert(
            object value,
            Type targetType,
            object parameter,
            System.Globalization.CultureInfo culture
        )
        {
            return Math.Round((double)value * 100).ToString(culture);
        }

        public object ConvertBack(
            object value,
            Type targetType,
            object parameter,
            System.Globalization.CultureInfo culture
        )
        {
            // Text that does not parse, or a value that is not a string, leaves the source
            // unchanged.
            if (!double.TryParse(value as string, System.Globalization.NumberStyles.Float, culture, out double percent))
            {
                return Binding.DoNothing;
            }

            return percent / 100;
        }
    }
}
