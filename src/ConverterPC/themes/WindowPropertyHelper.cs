/*
 * Defines four attached string properties for language, website, customer service and version
 * text. Each has a static Set/Get pair, so a window can supply its own texts for a shared template
 * to bind to. The class has no behavior of its own and only stores these values on the elements
 * that set them.
 */
using System.Windows;

namespace ConverterPC.themes
{
    /// <summary>
    /// Custom property that binds window
    /// </summary>
    public static class WindowPropertyHelper
    {
        /// <summary>
        /// Registered without metadata, so the default is null. A window that never sets one of
        /// these properties gives its bindings null rather than an empty string.
        /// </summary>
        public static readonly DependencyProperty LanguageTextProperty =
          DependencyProperty.RegisterAttached("LanguageText", typeof(string), typeof(WindowPropertyHelper));

        public static readonly DependencyProperty OfficeWebsiteTextProperty =
          DependencyProperty.RegisterAttached("OfficeWebsiteText", typeof(string), typeof(WindowPropertyHelper));

        public static readonly DependencyProperty CustomServiceTextProperty =
          DependencyProperty.RegisterAttached("CustomServiceText", typeof(string), typeof(WindowPropertyHelper));

        public static readonly DependencyProperty VersionTextProperty =
          DependencyProperty.RegisterAttached("VersionText", typeof(string), typeof(WindowPropertyHelper));

        /// <summary>
        /// XAML recognizes the attached property only because these accessors are named Set or Get
        /// plus the registered name, for example SetLanguageText for "LanguageText".
        /// </summary>
        public static void SetLanguageText(DependencyObject obj, string value)
        {
            obj.SetValue(LanguageTextProperty, value);
        }

        public static string GetLanguageText(DependencyObject obj)
        {
            return (string)obj.GetValue(LanguageTextProperty);
        }

        public static void SetOfficeWebsiteText(DependencyObject obj, string value)
        {
            obj.SetValue(OfficeWebsiteTextProperty, value);
        }

        public static string GetOfficeWebsiteText(DependencyObject obj)
        {
            return (string)obj.GetValue(OfficeWebsiteTextProperty);
        }

        public static void SetCustomServiceText(DependencyObject obj, string value)
        {
            obj.SetValue(CustomServiceTextProperty, value);
        }

        public static string GetCustomServiceText(DependencyObject obj)
        {
            return (string)obj.GetValue(CustomServiceTextProperty);
        }

        public static void SetVersionText(DependencyObject obj, string value)
        {
            obj.SetValue(VersionTextProperty, value);
        }

        public static string GetVersionText(DependencyObject obj)
        {
            return (string)obj.GetValue(VersionTextProperty);
        }
    }
}
