/*
 * Button with a bool IsChecked dependency property, false by default, that the gamepad views
 * toggle to mark the selected key. Nothing in this class changes IsChecked on click.
 */
using System.Windows;
using System.Windows.Controls;

namespace ConverterPC.themes.controllers
{
    public class FunKeyButton : Button
    {

        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register("IsChecked", typeof(bool), typeof(FunKeyButton), new PropertyMetadata(false));
        /// <summary>
        /// Points the control at the FunKeyButton default style instead of Button's.
        /// </summary>
        static FunKeyButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FunKeyButton), new FrameworkPropertyMetadata(typeof(FunKeyButton)));
        }

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }


    }
}
