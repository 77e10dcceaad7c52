/*
 * Registers an attached PromptText string that a TextBox template can bind to in order to show a
 * prompt. Its default is an empty string, so the getter returns a non-null value even when nothing
 * was set.
 */
using System.Windows;

namespace ConverterPC.themes
{
    /// <summary>
    /// Provides a attribute that can help input display promptly tip.
    /// </summary>
    public static class TextBoxPromptTextHelper
    {
        public static readonly DependencyProperty PromptTextProperty =
            DependencyProperty.RegisterAttached("PromptText", typeof(string), typeof(TextBoxPromptTextHelper),
                new PropertyMetadata(""));

        public static void SetPromptText(DependencyObject obj, string value)
        {
            obj.SetValue(PromptTextProperty, value);
        }

        public static string GetPromptText(DependencyObject obj)
        {
            return (string)obj.GetValue(PromptTextProperty);
        }
    }
}
