/*
 * A WPF TextBox that keeps a double, DoubleValue, in step with its Text and clamps typed numbers
 * to the range MinValue to MaxValue. OnPreviewTextInput filters keystrokes before they reach Text.
 * OnTextChanged then parses the text, clamps it, stores it and trims it to two decimals. Setting
 * DoubleValue from code rewrites Text in invariant culture.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ConverterPC.themes
{
    class DoubleTextBox : TextBox
    {
        public static readonly DependencyProperty DoubleValueProperty =
            DependencyProperty.Register(nameof(DoubleValue), typeof(double), typeof(DoubleTextBox), new PropertyMetadata(0.0, OnDoubleValueChanged));

        /// <summary>
        /// Registered without metadata, so it defaults to 0. With both bounds left unset, every
        /// parsed number clamps to 0.
        /// </summary>
        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register(nameof(MaxValue), typeof(double), typeof(DoubleTextBox));

        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register(nameof(MinValue), typeof(double), typeof(DoubleTextBox));

        public double DoubleValue
        {
            get => (double)GetValue(DoubleValueProperty);
            set => SetValue(DoubleValueProperty, value);
        }

        public double MaxValue
        {
            get => (double)GetValue(MaxValueProperty);
            set => SetValue(MaxValueProperty, value);
        }

        public double MinValue
        {
            get => (double)GetValue(MinValueProperty);
            set => SetValue(MinValueProperty, value);
        }

        private static void OnDoubleValueChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (obj is DoubleTextBox numTextBox)
            {
                // Writing Text re-enters OnTextChanged, which parses the same number back.
                // DoubleValue then stays unchanged, so this callback does not fire again.
                numTextBox.Text = ((double)e.NewValue).ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);

            if (double.TryParse(Text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double result))
            {
                // Min is checked before Max, so if MinValue exceeds MaxValue the result ends at
                // MaxValue.
                if (result < MinValue)
                {
                    result = MinValue;
                    Text = MinValue.ToString();
                }

                if (result > MaxValue)
                {
                    result = MaxValue;
                    Text = MaxValue.ToString();
                }

                DoubleValue = result;

                // 确保显示的文本符合格式要求
                if (Text.Contains(".") && Text.Substring(Text.IndexOf(".") + 1).Length > 2)
                {
                    // Invariant "F" formatting gives two decimals, so 3.14159 becomes 3.14. The
                    // rewrite fires OnTextChanged again, which stops because only two decimals
                    // remain. The caret then moves to the end.
                    Text = result.ToString("F", System.Globalization.CultureInfo.InvariantCulture);
                    SelectionStart = Text.Length;
                }
            }
            else
            {
                // Text that does not parse, such as an emptied box, is replaced by the current
                // value; a DoubleValue of 0 shows as 0.00.
                Text = DoubleValue.ToString("F", System.Globalization.CultureInfo.InvariantCulture);
                SelectionStart = Text.Length;
            }
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            // Marking the event handled keeps the TextBox from inserting the rejected characters.
            e.Handled = !IsTextAllowed(e.Text);

            base.OnPreviewTextInput(e);
        }

        private bool IsTextAllowed(string text)
        {
            // Allow a single decimal point
            if (text == "." && !Text.Contains("."))
            {
                return true;
            }

            // Ensure the current text has at most two decimal places
            if (Text.Contains("."))
            {
                int decimalPointIndex = Text.IndexOf(".");
                // Counts the digits after the existing point; once there are more than two, every
                // further input is refused.
                if (Text.Length - decimalPointIndex - 1 > 2)
                {
                    return false;
                }
            }

            // Any other input is accepted only if it parses as a number on its own, so a second
            // lone point is refused.
            return double.TryParse(text, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out double result);
        }
    }
}
