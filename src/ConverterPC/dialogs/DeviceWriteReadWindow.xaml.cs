/*
 * Runs one device transfer in a modal progress window: on load it picks a read or a write from
 * DeviceInfoStaut, then runs the USB work on a background task against the first entry of
 * MainWindow.UsbDeviceIndexer. Each transfer first syncs a pack number with Commands.SyncPackNo
 * and passes that counter by ref into Commands.ReadData or Commands.WriteData. Progress reported
 * by Commands moves the progress bar. The outcome goes back through DialogResult, and read bytes
 * come back in DataArray.
 */
using ConverterPC.device;
using ConverterPC.Properties;
using System;
using System.Windows;

namespace ConverterPC.dialogs
{
    /// <summary>
    /// DeviceWriteReadWindow.xaml 的互動邏輯
    /// </summary>
    public partial class DeviceWriteReadWindow : Window
    {
        /// <summary>
        /// Read in the Loaded handler, so the caller must set it before showing the window; a value
        /// other than READ, SYNC or RESET starts no transfer and leaves the window open.
        /// </summary>
        public DeviceInfoStatus DeviceInfoStaut { get; set; }
        /// <summary>
        /// Input for SYNC and RESET, whose bytes are written to the device; output for READ, where
        /// it is null after a failed read.
        /// </summary>
        public byte[] DataArray { get; set; }

        public DeviceWriteReadWindow()
        {
            InitializeComponent();
            this.Loaded += DeviceWriteReadWindow_Loaded;
        }

        private void DeviceWriteReadWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Commands calls this from the worker thread, so the value is marshalled onto the UI
            // thread, where the progress bar must be updated.
            Commands.ProgressRate = (progressValue) => Application.Current.Dispatcher.Invoke(() => progressbar.Value = progressValue);
            switch (DeviceInfoStaut)
            {
                case DeviceInfoStatus.READ:
                    tb_title.Text = Properties.Resources.Reading;
                    ExportData();
                    break;
                case DeviceInfoStatus.SYNC:
                    tb_title.Text = Properties.Resources.Synchronizing;
                    ImportData();
                    break;
                case DeviceInfoStatus.RESET:
                    tb_title.Text = Properties.Resources.Resetting;
                    ImportData();
                    break;
            }
        }

        /// <summary>
        /// Reads off the UI thread; DialogResult becomes true only when bytes came back, and
        /// setting it closes a window opened with ShowDialog.
        /// </summary>
        private async void ExportData()
        {
            var task = System.Threading.Tasks.Task<byte[]>.Run(() => RunExportFromDeivce());
            await task;
            DataArray = task.Result;
            this.DialogResult = DataArray != null;
        }

        private byte[] RunExportFromDeivce()
        {
            try
            {
                // The pack number starts at zero and SyncPackNo updates it by ref, so the read
                // continues the sequence the sync agreed on.
                int _packNoSeq = 0;
                Commands.SyncPackNo(MainWindow.UsbApi, MainWindow.UsbDeviceIndexer[0].Path, ref _packNoSeq);
                return Commands.ReadData(MainWindow.UsbApi, MainWindow.UsbDeviceIndexer[0].Path, ref _packNoSeq);
            }
            catch (Exception ex)
            {
                // Any exception is shown to the user and turned into a null result, which
                // ExportData reports as a false DialogResult.
                MessageBox.Show(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Tells the user whether the write succeeded before closing, then passes the same outcome
        /// back as DialogResult.
        /// </summary>
        private async void ImportData()
        {
            var task = System.Threading.Tasks.Task<bool>.Run(() => RunImportToDeivce());
            await task;
            if (!task.Result)
                MessageBox.Show(Properties.Resources.WriteFailed, Properties.Resources.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            else
                MessageBox.Show(Properties.Resources.Done, Properties.Resources.Title, MessageBoxButton.OK);
            this.DialogResult = task.Result;
        }

        private bool RunImportToDeivce()
        {
            try
            {
                // The same sync-then-transfer order as the read path, writing DataArray with the
                // synced pack number.
                int _packNoSeq = 0;
                Commands.SyncPackNo(MainWindow.UsbApi, MainWindow.UsbDeviceIndexer[0].Path, ref _packNoSeq);
                return Commands.WriteData(MainWindow.UsbApi, MainWindow.UsbDeviceIndexer[0].Path, DataArray, ref _packNoSeq);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return false;
            }
        }
    }
}
