/*
 * Negates a bound boolean so that a control is enabled exactly when the source is false;
 * converting back is not supported.
 */
#region

using System;
using System.Windows.Data;

#endregion

namespace ConverterPC.conv
{
    internal class IsEnabledReverseConverter : IValueConverter
    {
        public object Convert(
            object value,
            Type targetType,
            object parameter,
            System.Globalization.CultureInfo culture
        )
        {
            // The value must be a boxed bool; null or any other type makes the cast throw.
            return !(bool)value;
        }

        public object ConvertBack(
            object value,
            Type targetType,
            object parameter,
            System.Globalization.CultureInfo culture
        )
        {
            throw new NotImplementedException();
        }
    }
}
