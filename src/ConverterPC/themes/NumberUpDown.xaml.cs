/*
 * A numeric entry control made of a text box filtered to digits plus up and down repeat buttons.
 * PreviewTextInput blocks each non-digit keystroke. TextChanged then parses the whole text and
 * rewrites it as a whole number clamped to MinValue..MaxValue. The buttons step the string Value
 * rather than the text box, and they reset Value to MinValue when it does not parse.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace ConverterPC.themes
{
    /// <summary>
    /// Provides a component with up/down arrow to input number.
    /// You can customize maximum and minmum value.
    /// </summary>
    public partial class NumberUpDown : UserControl
    {
        public NumberUpDown()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Value is held as a string, so every reader must parse it.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
          DependencyProperty.Register("Value", typeof(string), typeof(NumberUpDown), new PropertyMetadata("0"));

        /// <summary>
        /// Value string
        /// </summary>
        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public static readonly DependencyProperty MaxValueProperty =
          DependencyProperty.Register("MaxValue", typeof(int), typeof(NumberUpDown), new PropertyMetadata(int.MaxValue));

        /// <summary>
        /// Maximum value.
        /// </summary>
        public int MaxValue
        {
            get { return (int)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        public static readonly DependencyProperty MinValueProperty =
          DependencyProperty.Register("MinValue", typeof(int), typeof(NumberUpDown), new PropertyMetadata(0));

        /// <summary>
        /// Minmum value.
        /// </summary>
        public int MinValue
        {
            get { return (int)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        /// <summary>
        /// Matches any character that is not an ASCII digit, so minus signs and decimal points can
        /// never be typed.
        /// </summary>
        private string pattern = "[^0-9]";

        private void NUDTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
        }

        private void NUDTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Setting Handled stops the input: "7" gets through, while "-" is dropped.
            e.Handled = Regex.IsMatch(e.Text, pattern);
        }

        private void NUDTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Determine the value content is number
            if (!int.TryParse(NUDTextBox.Text, out int iCurrNum))
            {
                // Text that fails to parse, such as an empty box or digits beyond int range, snaps
                // to MinValue. Writing Text here raises TextChanged again, and that second pass
                // finds a valid number.
                NUDTextBox.Text = Convert.ToString(MinValue);
                NUDTextBox.SelectionStart = NUDTextBox.Text.Length;
                return;
            }

            // Determine the current value in the range
            if (iCurrNum > MaxValue)
            {
                // With MaxValue 100, typing "150" leaves "100" selected, so the next keystroke
                // replaces it.
                NUDTextBox.Text = Convert.ToString(MaxValue);
                NUDTextBox.SelectAll();
                NUDTextBox.Focus();
                return;
            }
            // Values at or below the minimum become MinValue. Any other value is rewritten in
            // plain form, so "007" becomes "7", and the caret then moves to the end.
            if (iCurrNum <= MinValue)
            {
                NUDTextBox.Text = Convert.ToString(MinValue);
            }
            else
            {
                NUDTextBox.Text = Convert.ToString(iCurrNum);
            }
            NUDTextBox.SelectionStart = NUDTextBox.Text.Length;
        }

        private void NUDButton_Click(object sender, RoutedEventArgs e)
        {
            // Determine the value content is number
            if (!int.TryParse(Value, out int iCurrNum))
            {
                Value = Convert.ToString(MinValue);
                NUDTextBox.SelectionStart = NUDTextBox.Text.Length;

                return;
            }

            // The step direction comes from the sender's Name. Any name other than NUDButtonUP or
            // NUDButtonDown leaves Value unchanged, and this method applies no Min or Max limit.
            switch (((RepeatButton)sender).Name)
            {
                case "NUDButtonUP":
                    Value = Convert.ToString(iCurrNum += 1);
                    break;

                case "NUDButtonDown":
                    Value = Convert.ToString(iCurrNum -= 1);
                    break;
            }
        }

    }
}
