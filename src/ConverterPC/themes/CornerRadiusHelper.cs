/*
 * Registers an attached CornerRadius named "Value", defaulting to zero on all corners, so any
 * element can carry a rounding for its template to bind to. The accessors are called SetValue and
 * GetValue because XAML finds them as Set/Get plus the registered name.
 */
using System.Windows;

namespace ConverterPC.themes
{
    /// <summary>
    /// Provides a attribute that can help control display bevel.
    /// </summary>
    public static class CornerRadiusHelper
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.RegisterAttached("Value", typeof(CornerRadius), typeof(CornerRadiusHelper),
                new PropertyMetadata(new CornerRadius(0)));

        public static void SetValue(DependencyObject obj, CornerRadius value)
        {
            obj.SetValue(ValueProperty, value);
        }

        public static CornerRadius GetValue(DependencyObject obj)
        {
            return (CornerRadius)obj.GetValue(ValueProperty);
        }
    }
}
