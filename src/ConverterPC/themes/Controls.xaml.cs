/*
 * Code-behind for a themed resource dictionary that handles title-bar buttons and a help menu. The
 * window buttons find the window that hosts the clicked element through Window.GetWindow, then
 * minimize it, toggle between maximized and normal, or close it. The menu handlers either switch
 * the UI culture and save it to user settings, or open a support page chosen by the current UI
 * culture name. The class keeps no fields. The only shared state is the thread's UI culture, which
 * the language handler writes and the web handlers read.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using ConverterPC.Properties;

namespace ConverterPC.themes
{
    /// <summary>
    /// Provides property providers to list of Windows.
    /// </summary>
    public partial class Controls : ResourceDictionary
    {
        /// <summary>
        /// The class holds no window reference, so each click works out its window from e.Source. A
        /// null source is ignored, and a source that is not a FrameworkElement makes the cast
        /// throw.
        /// </summary>
        private void BtnMinimize_Click(object sender, RoutedEventArgs e)
        {
            if (e.Source == null)
            {
                return;
            }
            MinimizeWind(Window.GetWindow((FrameworkElement)e.Source));
        }

        private void BtnMaximize_Click(object sender, RoutedEventArgs e)
        {
            if (e.Source == null)
            {
                return;
            }
            MaximizeRestore(Window.GetWindow((FrameworkElement)e.Source));
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            if (e.Source == null)
            {
                return;
            }

            Window currentWindow = Window.GetWindow((FrameworkElement)e.Source);
            // Only secondary windows get a dialog result of false, so a caller waiting on
            // ShowDialog sees the close as a cancel. WPF accepts DialogResult only on windows
            // shown with ShowDialog.
            if (currentWindow != Application.Current.MainWindow)
            {
                currentWindow.DialogResult = false;
            }
            CloseWind(currentWindow);
        }

        private void MinimizeWind(Window window)
        {
            if (window == null)
            {
                return;
            }

            window.WindowState = WindowState.Minimized;
        }

        private void MaximizeRestore(Window window)
        {
            if (window == null)
            {
                return;
            }

            // Minimized goes to Normal rather than to Maximized, so the same button restores a
            // minimized window.
            switch (window.WindowState)
            {
                case WindowState.Normal:
                    window.WindowState = WindowState.Maximized;
                    break;

                case WindowState.Minimized:
                case WindowState.Maximized:
                    window.WindowState = WindowState.Normal;
                    break;
            }
        }

        private void CloseWind(Window window)
        {
            // A null window is skipped, for example when the element has no host window.
            window?.Close();
        }

        #region "Language/Web/Control"

        /// <summary>
        /// For language select
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuLanguage_Click(object sender, RoutedEventArgs e)
        {
            // Each language item's Tag must hold a culture name such as "ja-JP". A Tag that
            // CultureInfo rejects throws CultureNotFoundException.
            MenuItem mItem = (MenuItem)sender;
            CultureInfo culture = new CultureInfo((string)mItem.Tag);

            // The culture is set on the current thread first because the website, service and FAQ
            // handlers read it to pick their page.
            Thread.CurrentThread.CurrentUICulture = culture;
            CultureResources.ChangeCulture(culture);

            Settings.Default.Lang = culture.ToString(); // Record language to config file
            // Save writes the chosen language to the user settings. The statement below then
            // checks only the sibling items whose Tag equals the chosen one. Every item in the
            // parent menu must be a MenuItem, or the cast throws.
            Settings.Default.Save();

            ((MenuItem)mItem.Parent).Items
                .Cast<MenuItem>()
                .ToList()
                .ForEach(mi => mi.IsChecked = ((string)mi.Tag == (string)mItem.Tag));
        }

        /// <summary>
        /// For goto official website
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuWebsite_Click(object sender, RoutedEventArgs e)
        {
            // The culture name is lowercased before the comparison, so "zh-TW" matches. Every
            // other culture gets the general page. Any failure to open the URL is swallowed
            // silently.
            try
            {
                // "zh-tw/en" language website
                string culture = Thread.CurrentThread.CurrentUICulture.ToString().ToLower();

                if (culture == "zh-tw")
                {
                    System.Diagnostics.Process.Start("https://www.vendor.example/tw/");
                }
                else
                {
                    System.Diagnostics.Process.Start("https://www.vendor.example/index.php");
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// For goto RMA online page
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuCustomService_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only zh-tw, ja-jp and ko-kr get a localized form. Every other name, including a
                // neutral "ja", falls through to the English form.
                switch (Thread.CurrentThread.CurrentUICulture.ToString().ToLower())
                {
                    case "zh-tw":
                        System.Diagnostics.Process.Start("https://www.vendor.example/rma/rma_form_global.php?lang=tw");
                        break;

                    case "ja-jp":
                        System.Diagnostics.Process.Start("https://www.vendor.example/rma/rma_form_global.php?lang=jp");
                        break;

                    case "ko-kr":
                        System.Diagnostics.Process.Start("https://www.vendor.example/rma/rma_form_global.php?lang=kr");
                        break;

                    default:
                        System.Diagnostics.Process.Start("https://www.vendor.example/rma/rma_form_global.php?lang=en");
                        break;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// For goto official website faq
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuFaq_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same dispatch as the service menu, but only zh-tw and ja-jp have their own FAQ
                // page, so ko-kr gets the default page here.
                switch (Thread.CurrentThread.CurrentUICulture.ToString().ToLower())
                {
                    case "zh-tw":
                        System.Diagnostics.Process.Start("https://www.vendor.example/tw/faq/");
                        break;

                    case "ja-jp":
                        System.Diagnostics.Process.Start("https://www.vendor.example/faq_jp");
                        break;

                    default:
                        System.Diagnostics.Process.Start("https://www.vendor.example/faq/");
                        break;
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion
    }
}
