/*
 * A Button that adds an Image source and an IsSelected flag as dependency properties, defaulting
 * to null and false, so a style can bind an icon and a selected look to them. It does not override
 * its default style key, so it keeps Button's theme style unless a style targets it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ConverterPC.themes
{
    internal class ImageButton : Button
    {
        public static readonly DependencyProperty ImageProperty =
          DependencyProperty.Register("Image", typeof(ImageSource), typeof(ImageButton), new PropertyMetadata(null));

        public static readonly DependencyProperty IsSelectedProperty =
          DependencyProperty.Register("IsSelected", typeof(bool), typeof(ImageButton), new PropertyMetadata(false));

        public ImageSource Image
        {
            get { return GetValue(ImageProperty) as ImageSource; }
            set { SetValue(ImageProperty, value); }
        }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }
    }
}
