/*
 * Dialog showing the installed and available versions from an update check, with buttons to update
 * now or later.
 */
using AutoUpdaterDotNET;
using System.Windows;

namespace ConverterPC.dialogs
{
    /// <summary>
    /// Tells of a new version and updates on request
    /// </summary>
    public partial class UpdateWindow : Window
    {
        private readonly UpdateInfoEventArgs updateInfo;

        public UpdateWindow(UpdateInfoEventArgs args)
        {
            InitializeComponent();

            updateInfo = args;
            tb_InstalledVersion.Text = $"v{args.InstalledVersion}";
            tb_CurrentVersion.Text = $"v{args.CurrentVersion}";
        }

        private void BtnUpdate_Click(object sender, RoutedEventArgs e)
        {
            // When the download or launch fails, an error is shown and the dialog stays open, so
            // the user can retry or close it.
            if (!AutoUpdater.DownloadUpdate(updateInfo))
            {
                MessageBox.Show(Properties.Resources.UpdateErrorMsg, Properties.Resources.UpdateError, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Shutdown ends the whole application, not just this dialog, once the update has been
            // started.
            Application.Current.Shutdown();
        }

        private void BtnUpdateLater_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
