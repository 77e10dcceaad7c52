using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace ConverterPC
{
    /// <summary>
    /// Serves Properties.Resources to the "Resources" ObjectDataProvider and switches its culture
    /// </summary>
    public class CultureResources
    {
        public Properties.Resources GetResourceInstance()
        {
            return new Properties.Resources();
        }

        public static void ChangeCulture(CultureInfo culture)
        {
            Properties.Resources.Culture = culture;
            (Application.Current?.TryFindResource("Resources") as ObjectDataProvider)?.Refresh();
        }
    }
}
