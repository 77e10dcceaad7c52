/*
 * Shows an element only while the bound DeviceStatus is DEVICE_PLUG and collapses it otherwise,
 * including when the value is null.
 */
#region

using System;
using System.Windows;
using System.Windows.Data;
using ConverterPC.device;

#endregion

namespace ConverterPC.conv
{
    internal class DeviceStatusVisibleConverter : IValueConverter
    {
        public object Convert(
            object value,
            Type targetType,
            object parameter,
            System.Globalization.CultureInfo culture
        )
        {
            // Null is checked first because unboxing null to DeviceStatus would throw.
            if (value == null) return Visibility.Collapsed;
            return (DeviceStatus)value == DeviceStatus.DEVICE_PLUG ? Visibility.Visible : Visibility.Collapsed;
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
