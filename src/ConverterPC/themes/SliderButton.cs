/*
 * A ToggleButton with a ButtonWidth dependency property, defaulting to 0.0, for its template to
 * bind to. The static constructor overrides DefaultStyleKey so that WPF uses a style keyed to
 * SliderButton instead of ToggleButton's look.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace ConverterPC.themes
{
    internal class SliderButton : ToggleButton
    {
        public static readonly DependencyProperty ButtonWidthProperty =
            DependencyProperty.Register("ButtonWidth", typeof(double), typeof(SliderButton), new PropertyMetadata(0.0));

        static SliderButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SliderButton), new FrameworkPropertyMetadata(typeof(SliderButton)));
        }

        public double ButtonWidth
        {
            get => (double)GetValue(ButtonWidthProperty);
            set => SetValue(ButtonWidthProperty, value);
        }
    }
}
