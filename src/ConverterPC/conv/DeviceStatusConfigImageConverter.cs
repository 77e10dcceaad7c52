/*
 * Maps a DeviceStatus value to an image URI string for a WPF binding, with the converter parameter
 * choosing which image is wanted. "config_background" picks one of two packed background images by
 * whether the status is DEVICE_PLUG. "config_device" looks up the connected device's record in
 * MainWindow's shared static lists and prefers an image file from the user's roaming application
 * data folder, falling back to a packed image. Any other parameter yields null, and converting
 * back is not supported.
 */
#region

using System;
using System.Linq;
using System.Windows.Data;
using ConverterPC.device;
using ConverterPC.models;

#endregion

namespace ConverterPC.conv
{
    internal class DeviceStatusConfigImageConverter : IValueConverter
    {
        public object Convert(
            object value,
            Type targetType,
            object parameter,
            System.Globalization.CultureInfo culture
        )
        {
            // The parameter must be a string or null; a null parameter matches no case and falls
            // through to the null return.
            var result = (string)parameter;
            switch (result)
            {
                case "config_background":
                    if ((DeviceStatus)value != DeviceStatus.DEVICE_PLUG)
                        return "pack://application:,,,/Bramezo Converter Center;component/images/background_config_nolink.png";
                    return "pack://application:,,,/Bramezo Converter Center;component/images/background_config.png";
                case "config_device":
                {
                    if ((DeviceStatus)value == DeviceStatus.DEVICE_PLUG)
                    {
                        // Matches against the first entry of MainWindow.UsbDeviceIndexer after
                        // trimming and upper-casing its PartNo, and the comparison is
                        // case-sensitive, so a list entry matches only if it is stored upper-case
                        // without padding, e.g. " ab12 " finds "AB12".
                        var latestDeviceInfo =
                            MainWindow.LatestDeviceInfoList?.FirstOrDefault(info =>
                                info.PartNo == MainWindow.UsbDeviceIndexer[0].PartNo.Trim().ToUpper());

                        string imagePath = null;
                        if (latestDeviceInfo != null) {
                            string localImagePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Converter PC\\" + latestDeviceInfo.ImageName;
                            // Uri.ToString gives a file URI string for an existing file; a missing
                            // file leaves imagePath null, so the packed fallback image is
                            // returned.
                            imagePath = System.IO.File.Exists(localImagePath) ? new Uri(localImagePath, UriKind.Absolute).ToString() : null;
                        }

                        return latestDeviceInfo == null || imagePath == null
                            ? "pack://application:,,,/Bramezo Converter Center;component/images/wingman_off.png"
                            : imagePath;
                    }

                    return "pack://application:,,,/Bramezo Converter Center;component/images/wingman_off.png";
                }
            }

            return null;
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
