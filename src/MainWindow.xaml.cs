/*
 * Runs the main window of a desktop tool that watches USB for known controller devices, reads each
 * one's info block, and reports it. On first render it shows the statement and tip dialogs, starts
 * an update check, and downloads the latest device list from a web API into a cache file under
 * AppData, falling back to the cached copy. A one-second timer polls for devices and stops itself
 * while a device is attached. A Windows device-removal message clears the device slot in
 * UsbDeviceIndexer and restarts the timer. When a device is read, its info bytes are decoded into
 * part number, version and usage fields. These are compared with the downloaded list and uploaded
 * in the background with a token from the same API.
 */
using AutoUpdaterDotNET;
using ConverterPC.dialogs;
using ConverterPC.models;
using ConverterPC.pages;
using ConverterPC.themes;
using ConverterPC.viewmodels;
using ScreenScale;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ConverterPC.device;
using ConverterPC.Properties;

namespace ConverterPC
{
    public partial class MainWindow : Window
    {
        #region Device change constant

        /// <summary>
        /// Windows message sent to the window whose hook is added in MainWindow_ContentRendered;
        /// its wParam carries the kind of device event.
        /// </summary>
        private const int WM_DEVICECHANGE = 0x0219;

        /// <summary>
        /// The wParam value of WM_DEVICECHANGE that DeveiceChanged acts on; other device events are
        /// ignored.
        /// </summary>
        private const int DBT_DEVICEREMOVALCOMPLETE = 0x8004;

        #endregion

        #region temp folder & files

        /// <summary>
        /// Cache folder in the roaming AppData folder that holds the device list file and the
        /// product images written by DownloadDeviceInfo.
        /// </summary>
        public static string TempFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)
            + "\\" + TEMP_FORDER_NAME;

        private const string TEMP_FORDER_NAME = "Converter PC";

        /// <summary>
        /// Name of the cache file; each line holds "part number, name, firmware version, image file
        /// name" as read back by ParseDeviceInfo.
        /// </summary>
        private const string TEMP_INFO_NAME = "DeviceInfo";

        #endregion

        #region api url

        /// <summary>
        /// Base address that the TOKEN, DEVICE_DATA and UPLOAD_DATA paths are appended to.
        /// </summary>
        private const string URL = "https://service.example/";

        private const string TOKEN = "Converter_API/GetToken";

        private const string DEVICE_DATA = "Converter_API/GetDeviceData";

        private const string UPLOAD_DATA = "Converter_API/ConverterDataUpload";
        #endregion

        #region members

        /// <summary>
        /// Shared USB access object, created once in MainWindow_ContentRendered before the timer or
        /// the device hook can use it.
        /// </summary>
        public static UsbApi UsbApi;

        /// <summary>
        /// Slot 0 holds the currently attached device; it is null when none is attached, and the
        /// closing and removal handlers test that.
        /// </summary>
        public static UsbDeviceIndexer UsbDeviceIndexer = new UsbDeviceIndexer();

        /// <summary>
        /// Latest known devices from the server or the cache; it stays null until ParseDeviceInfo
        /// first runs, hence the null-conditional lookup in the timer.
        /// </summary>
        public static List<LatestDeviceInfo> LatestDeviceInfoList { get; set; }

        /// <summary>
        /// Polls for devices every 1000 ms; each tick stops it, and it is restarted only while no
        /// device has been read successfully.
        /// </summary>
        private DispatcherTimer searchUsbTimer = new DispatcherTimer() { Interval = TimeSpan.FromMilliseconds(1000) };

        // support lang
        private List<string> supportLang = new List<string>()
        {
            "en-US", "zh-TW", "ja-JP", "ko-KR"
        };

        /// <summary>
        /// VID/PID pairs that the timer sends a sync and end-upgrade command to whenever one is
        /// found; the first pair that returns a path wins.
        /// </summary>
        private List<UsbModel> ld_rom_info_list = new List<UsbModel>()
        {
            new UsbModel()
            {
                VID = 0x0416,
                PID = 0x3f00
            },
            new UsbModel() {
                VID = 0x0416,
                PID = 0xa316
            }
        };

        /// <summary>
        /// VID/PID pairs of devices that are read and registered as the attached device; list order
        /// decides which pair is tried first.
        /// </summary>
        private List<UsbModel> file_rom_info_list = new List<UsbModel>()
        {
            new UsbModel()
            {
                VID = 0x0C12,
                PID = 0x01F3
            },
            new UsbModel() {
                VID = 0x0C12,
                PID = 0x0E33
            },
            new UsbModel()
            {
                VID = 0x0C12,
                PID = 0x0BB0
            }
        };

        /// <summary>
        /// Up interfaces with an IPv4 address, filled by CheckNetcard; DownloadDeviceInfo binds to
        /// the first one when there are several.
        /// </summary>
        private List<NetworkInterface> NetworkCardList = new List<NetworkInterface>();

        #endregion

        public MainWindow()
        {
            // load screen
            SplashScreen splash = new SplashScreen(@"images/splash.png");
            // The splash is shown without auto-close and the UI thread sleeps 3 seconds, so the
            // window cannot appear sooner.
            splash.Show(false);
            Thread.Sleep(3000);
            splash.Close(TimeSpan.Zero);

            InitializeComponent();

            // Screen scaling is adjusted once the window handle exists, before the first layout.
            SourceInitialized += (sedner, e) => {
                ScreenScaleHelper.DoAdjust(this);
            };

            Loaded += MainWindow_Loaded;
            ContentRendered += MainWindow_ContentRendered;
            Closing += MainWindow_Closing;

            Version version = Assembly.GetEntryAssembly().GetName().Version;
            WindowPropertyHelper.SetVersionText(this, $"v{version.Major}.{version.Minor}.{version.Build}");

            // The start page is created by reflection from its full type name; the closing and
            // removal handlers later compare CurrentPage's type with SettingPage.
            StaticNotifyPropertyHelper.CurrentPage = (Activator.CreateInstance(Type.GetType("ConverterPC.pages.FileListPage")) as FrameworkElement);
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {

            // Runs on Loaded, when the template's language menu can be found by name.
            this.SetLanguageChecked();
            // set language checked
        }

        private void MainWindow_ContentRendered(object sender, EventArgs e)
        {
            try
            {

                // The check keeps a single shared instance if this handler runs more than once.
                if (UsbApi == null)
                {
                    UsbApi = new UsbApi();
                }

                // check network card
                this.CheckNetcard();

                // show statement
                this.ShowStatementWindow();
                // ShowStatementWindow shuts the application down when the statement is declined;
                // returning here stops the rest of the startup from running meanwhile.
                if (!Settings.Default.AcceptStatement)
                {
                    return;
                }

                // show insert tip
                this.ShowInsertTipWindow();

                // Must run after the statement is accepted; the update dialog is shown later from
                // the AutoUpdater event.
                this.checkUpdate();

                // set cursor when the app is loading data
                Cursor = Cursors.Wait;

                // download and check device info from server, a reply that can't be read or saved counting as none
                bool downloaded;
                // Any exception from the download counts as a failed download, so the cached list
                // can still be used.
                try
                {
                    downloaded = this.DownloadDeviceInfo();
                }
                catch (Exception)
                {
                    downloaded = false;
                }
                if (!downloaded)
                {
                    // On failure the last cached list is parsed if it exists, and the warning is
                    // shown whether or not a cache was found.
                    if (File.Exists(TempFolderPath + "\\" + TEMP_INFO_NAME))
                    {
                        this.ParseDeviceInfo(TempFolderPath + "\\" + TEMP_INFO_NAME);
                    }

                    MessageBox.Show(Properties.Resources.MsgText_5, Properties.Resources.Title, MessageBoxButton.OK, MessageBoxImage.Warning);
                    
                }



                // cancel loading cursor
                Cursor = Cursors.Arrow;

                // register usb device status change
                HwndSource src = PresentationSource.FromVisual(this) as HwndSource;
                // Registration needs the native handle, which exists once content has rendered;
                // the hook then receives WM_DEVICECHANGE messages.
                Globals.RegisterUsbDeviceNotification(src.Handle);
                src.AddHook(this.DeveiceChanged);

                // timer search usb
                this.searchUsbTimer.Tick += this.SearchUsbTimer_Tick;
                // The timer starts only after the device list is loaded, so the first detected
                // device can be matched to a name.
                this.searchUsbTimer.Start();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            int packNo = 0;
            bool result = false;
            // On the settings page the close is cancelled when ExitSaveConfirm returns true;
            // otherwise an attached device is sent end mode before exit.
            if (StaticNotifyPropertyHelper.CurrentPage.GetType() == typeof(SettingPage))
            {
                SettingViewModel model = ((StaticNotifyPropertyHelper.CurrentPage as SettingPage).DataContext as SettingViewModel);
                model.EndMode();
                result = model.ExitSaveConfirm();
                e.Cancel = result;
            }
            else
            {
                if (UsbDeviceIndexer[0] != null)
                {
                    // The packet number is synchronised first and passed by reference, so EndMode
                    // continues the device's sequence.
                    Commands.SyncPackNo(UsbApi, UsbDeviceIndexer[0].Path, ref packNo);
                    if (Commands.EndMode(UsbApi, UsbDeviceIndexer[0].Path, ref packNo))
                    {
                        UsbDeviceIndexer[0] = null;
                    }
                }
            }
        }

        private IntPtr DeveiceChanged(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // when usb device status change
            if (msg == WM_DEVICECHANGE)
            {
                // get the message when device change
                int removeStatus = wParam.ToInt32();

                // Only removal-complete events are handled; arrival is detected by the polling
                // timer instead.
                if (removeStatus == DBT_DEVICEREMOVALCOMPLETE)
                {
                    // A stopped timer means a device was read; the slot is cleared only if that
                    // device's path is no longer found.
                    if (!this.searchUsbTimer.IsEnabled && !this.ComfirmDeviceExisted())
                    {
                        if (StaticNotifyPropertyHelper.CurrentPage.GetType() == typeof(SettingPage))
                        {
                            SettingViewModel model = (StaticNotifyPropertyHelper.CurrentPage as SettingPage).DataContext as SettingViewModel;

                            // Lets the settings view model react to the device disappearing while
                            // it is shown.
                            model.IsTestingSitckConfirm();
                        }
                        
                        StaticNotifyPropertyHelper.CurrentDeviceStatus = DeviceStatus.NORMAL;
                        // Polling resumes and the slot is cleared, so the next tick can pick up a
                        // replugged device.
                        searchUsbTimer.Start();
                        UsbDeviceIndexer[0] = null;
                    }
                }
            }
            return IntPtr.Zero;
        }

        private void SearchUsbTimer_Tick(object sender, EventArgs e)
        {
            // Stopping first keeps a slow tick from overlapping the next one; every path that
            // finds no device restarts the timer.
            searchUsbTimer.Stop();


            string path = string.Empty;
            // The first pair with a non-empty path is kept; if none matches, path stays empty and
            // no command is sent.
            foreach (UsbModel item in ld_rom_info_list)
            {
                path = UsbApi.GetDevice(item.VID, item.PID);
                if (!string.IsNullOrEmpty(path))
                {
                    break;
                }
            }
            if (!string.IsNullOrEmpty(path))
            {
                try
                {
                    int packNo = 0;
                    // Sync then end-upgrade on the found device; any failure is swallowed so the
                    // file-ROM check below still runs.
                    Commands.SyncPackNo(UsbApi, path, ref packNo);
                    Commands.EndUpgrade(UsbApi, path, packNo);
                }
                catch (Exception ex)
                {
                }
            }
                // if a device with UsbModel was pulged
            string swFilePath = string.Empty;
            foreach (UsbModel item in file_rom_info_list)
            {
                swFilePath = UsbApi.GetDevice(item.VID, item.PID);
                if (!string.IsNullOrEmpty(swFilePath))
                {
                    break;
                }
            }
            // A found device is read once; the timer stays stopped on success and is restarted
            // only on an exception or when nothing is found.
            if (!string.IsNullOrEmpty(swFilePath))
                {
                    try
                    {
                        int packNo = 0;

                        // The packet number from the sync is passed on by reference to the info
                        // request.
                        Commands.SyncPackNo(UsbApi, swFilePath, ref packNo);

                        // get device info
                        byte[] info = Commands.GetDeviceInfo(UsbApi, swFilePath, ref packNo);

                        // parse info to model
                        string partNo = Encoding.ASCII.GetString(info.SubArray(9, 8));
                        // Bytes 9–16 of the info block are the ASCII part number, bytes 17–20 the
                        // version and bytes 46–49 the function enable state.
                        string swVersion = this.GetVersion(info);
                        byte[] funcEnState = info.SubArray(46, 4);
                        decimal? version = this.GetVersionDecimal(info);

                        // show replug message
                        LatestDeviceInfo ld = MainWindow.LatestDeviceInfoList?.FirstOrDefault((item) => item.PartNo.Trim().ToUpper() == partNo.Trim().ToUpper());
                        // Matching trims and ignores case; a part number absent from the list is
                        // shown under the Unknown resource name.
                        string name = ld == null ? Properties.Resources.Unknown : ld.DeviceName;

                        // Filling slot 0 marks the device as attached for the removal hook and the
                        // closing handler.
                        UsbDeviceIndexer[0] = new PlugDeviceInfo()
                        {
                            Path = swFilePath,
                            PartNo = partNo,
                            Version = swVersion,
                            DeviceName = name,
                            FunctionEnState = funcEnState
                        };

                        StaticNotifyPropertyHelper.CurrentDeviceStatus = DeviceStatus.DEVICE_PLUG;

                        // notify new version 
                        if (ld != null && version != null)
                        {
                            // Both sides use the same 12-digit scale: a list entry of v1.3 is
                            // 1003000000, and device bytes 1,2,0,0 give 1002000000, so the
                            // new-firmware message is shown.
                            if (ld.Version > version)
                            {
                                MessageBox.Show(Properties.Resources.MsgText_NewFw,
                                    Properties.Resources.Title, MessageBoxButton.OK);
                            }
                        }
                        // upload device info
                        this.UploadToServer(info);
                    }
                    catch (Exception ex)
                    {
                        // A failed read leaves slot 0 as it was and polls again on the next tick.
                        searchUsbTimer.Start();
                    }
                }
            else
            {
                searchUsbTimer.Start();
            }

        }

        /// <summary>
        /// support many language translation
        /// </summary>
        private void SetLanguageChecked()
        {
            // An empty saved language means none was chosen, and the system UI culture is used if
            // it is supported.
            string tmp_lang = Settings.Default.Lang;

            CultureInfo culture = Thread.CurrentThread.CurrentUICulture;

            if (string.IsNullOrEmpty(tmp_lang))
            {
                if (this.supportLang.Contains(culture.ToString()))
                {
                    // en-US maps to the invariant culture "", as does any unsupported culture; a
                    // system culture of ja-JP with no saved choice gives ja-JP.
                    if (culture.ToString() == "en-US")
                    {
                        tmp_lang = "";
                        culture = new CultureInfo(tmp_lang);
                    }
                    else
                    {
                        tmp_lang = culture.ToString();
                        culture = new CultureInfo(tmp_lang);
                    }
                }
                else
                {
                    tmp_lang = "";
                    culture = new CultureInfo(tmp_lang);
                }
            }
            else
            {
                // A saved en-US is likewise turned into the invariant culture.
                if (tmp_lang == "en-US")
                {
                    tmp_lang = "";
                    culture = new CultureInfo(tmp_lang);
                }
                else
                {
                    culture = new CultureInfo(tmp_lang);
                }
            }

            CultureResources.ChangeCulture(culture);

            MenuItem languageMenu = Template.FindName("menuItem_Language", this) as MenuItem;

            // The invariant culture is shown as en-US, so the English menu item is the one
            // checked.
            tmp_lang = tmp_lang == "" ? "en-US" : tmp_lang;

            // Each menu item's Tag holds a culture name; exactly the item whose Tag equals the
            // current language gets checked.
            languageMenu.Items.Cast<MenuItem>().ToList().ForEach((item) =>
            {
                item.IsChecked = (string)item.Tag == tmp_lang ? true : false;
            });
        }

        /// <summary>
        /// show statement
        /// </summary>
        private void ShowStatementWindow()
        {
            // Once accepted, the statement is never shown again, because the flag is saved in user
            // settings.
            if (Settings.Default.AcceptStatement)
            {
                return;
            }

            StatementWindow window = new StatementWindow()
            {
                Owner = Application.Current.MainWindow
            };

            // Only an explicit true result accepts; closing the dialog gives false or null and
            // shuts the application down.
            bool? result = window.ShowDialog();

            if (result == true)
            {
                Settings.Default.AcceptStatement = true;
                Settings.Default.Save();
            }
            else
            {
                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// show insert controller tip
        /// </summary>
        private void ShowInsertTipWindow()
        {
            if (Settings.Default.InsertTipNotShowAgain)
            {
                return;
            }
            InsertTipWindow window = new InsertTipWindow();
            window.Owner = Application.Current.MainWindow;
            window.ShowDialog();
            // The dialog's checkbox state is stored on every showing, so unchecking it keeps the
            // tip coming back.
            Settings.Default.InsertTipNotShowAgain = window.NotShowAgain;
            Settings.Default.Save();
        }

        private bool DownloadDeviceInfo()
        {
            // check temp folder
            if (!Directory.Exists(TempFolderPath))
            {
                Directory.CreateDirectory(TempFolderPath);
            }

            // A fresh random UUID and a part number of all zeros are sent, since no device is read
            // at this point.
            string uuid = Guid.NewGuid().ToString().Replace("-", string.Empty).ToUpper();
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            Task<JObject> getTokenTask = Task.Run(() =>
            {
                try
                {
                    // The token request is made on a pool thread and any failure becomes null; the
                    // caller blocks on Wait.
                    string tmp_json = JsonConvert.SerializeObject(new
                    {
                        UUID = uuid,
                        Part_number = "00000000"
                    });

                    byte[] requestData = Encoding.Default.GetBytes(tmp_json);
                    HttpWebRequest tmp_req = (HttpWebRequest)WebRequest.Create($"{URL}{TOKEN}");

                    // With more than one qualifying interface, the request is bound to the first
                    // interface's first IPv4 address with an ephemeral port.
                    if (this.NetworkCardList.Count > 1)
                    {
                        this.NetworkCardList.ForEach((ncl) => { Debug.WriteLine($"NetworkCard:{ncl.ToString()}"); });
                        var ipAddressInfo = this.NetworkCardList[0].GetIPProperties().UnicastAddresses.FirstOrDefault(ip => ip.Address.AddressFamily == AddressFamily.InterNetwork);
                        tmp_req.ServicePoint.BindIPEndPointDelegate = (servicePoint, remoteEndPoint, retryCount) => { return new IPEndPoint(ipAddressInfo.Address, 0); };
                    }
                    tmp_req.KeepAlive = false;
                    tmp_req.Proxy = null;
                    tmp_req.Method = "POST";
                    tmp_req.ContentType = "application/json";

                    // These are process-wide ServicePointManager settings, so they also affect the
                    // later requests in this class.
                    ServicePointManager.DefaultConnectionLimit = 50;
                    ServicePointManager.Expect100Continue = false;
                    ServicePointManager.CheckCertificateRevocationList = false;

                    Stream stream = tmp_req.GetRequestStream();
                    stream.Write(requestData, 0, requestData.Length);
                    stream.Close();

                    WebResponse webResponse = tmp_req.GetResponse();
                    using (StreamReader tmp_sr = new StreamReader(webResponse.GetResponseStream()))
                    {
                        JObject result = JObject.Parse(tmp_sr.ReadToEnd());
                        webResponse.Close();
                        webResponse.Dispose();
                        return result;
                    }
                }
                catch (Exception ex)
                {
                    return null;
                }
            });



            // The UI thread blocks until the token request returns; the wait cursor is showing.
            getTokenTask.Wait();
            JObject tokenResult = getTokenTask.Result;
            stopwatch.Stop();
            stopwatch.Reset();

            if (tokenResult == null)
            {
                return false;
            }

            // The "result" field must parse as true; its "reason" field carries the stamp passed
            // to the next request.
            if (!bool.Parse(tokenResult["result"].ToString()))
            {
                return false;
            }
            this.WriteLog($"Get token result: {tokenResult["result"]}");
            // The device list request sends the same UUID together with the stamp from the token
            // reply.
            Task<JObject> getInfoTask = Task.Run(() =>
            {
                try
                {
                    // "ALL" in the email field is the value this request sends; the reply's
                    // "reason" field holds a JSON array of devices.
                    string tmp_json = JsonConvert.SerializeObject(new
                    {
                        email = "ALL",
                        UUID = uuid,
                        Part_number = "00000000",
                        Stamp = tokenResult["reason"].ToString()
                    });

                    byte[] requestData = Encoding.Default.GetBytes(tmp_json);
                    WebRequest tmp_req = WebRequest.Create($"{URL}{DEVICE_DATA}");
                    tmp_req.Method = "POST";
                    tmp_req.ContentType = "application/json";
                    Stream stream = tmp_req.GetRequestStream();
                    stream.Write(requestData, 0, requestData.Length);
                    stream.Close();

                    WebResponse webResponse = tmp_req.GetResponse();
                    using (StreamReader tmp_sr = new StreamReader(webResponse.GetResponseStream()))
                    {
                        JObject result = JObject.Parse(tmp_sr.ReadToEnd());
                        webResponse.Close();
                        webResponse.Dispose();
                        return result;
                    }
                }
                catch
                {
                    return null;
                }
            });

            getInfoTask.Wait();
            JObject infoResult = getInfoTask.Result;

            if (infoResult == null)
            {
                return false;
            }

            if (!bool.Parse(infoResult["result"].ToString()))
            {
                return false;
            }
            this.WriteLog($"Get Device Info result: {infoResult["result"]}");
            // write tem file
            string path = TempFolderPath + "\\" + TEMP_INFO_NAME;
            // The cache file is deleted and rewritten line by line, so it reflects only this
            // reply.
            if (File.Exists(path))
            {
                File.Delete(path);
            }

            var jaForFileName = JArray.Parse(infoResult["reason"].ToString());
            foreach (var item in jaForFileName)
            {
                var jaForFile = JObject.Parse(item.ToString());
                // Only entries whose part number starts with "zp", after trimming and ignoring
                // case, are kept.
                if (jaForFile["device_part_number"].ToString().Trim().ToLower().StartsWith("zp"))
                {
                    string imagePath = TempFolderPath + "\\" + jaForFile["device_name"].ToString() + ".png";
                    // An entry whose device name would resolve to an image path outside the cache
                    // folder is skipped, with neither its line nor its image written.
                    if (!IsInsideFolder(TempFolderPath, imagePath))
                    {
                        continue;
                    }

                    // Writes one line in the four-field format that ParseDeviceInfo expects; a
                    // comma inside a name would change the field count and the line would be
                    // skipped.
                    string savePNG = jaForFile["device_part_number"].ToString() + ", " + jaForFile["device_name"].ToString() + ", " +
                                jaForFile["device_fw_version"].ToString() + ", " + jaForFile["device_name"].ToString() + ".png" + Environment.NewLine;
                    File.AppendAllText(path, savePNG);

                    // The photo is a data URI; for "data:image/png;base64,AAAA" the split on ';'
                    // and then ',' leaves "AAAA" to decode.
                    byte[] bytes = Convert.FromBase64String(jaForFile["device_photo"].ToString().Split(';')[1].Split(',')[1]);
                    File.WriteAllBytes(imagePath, bytes);
                }
            }

            // Parsing adds to any entries already in the list; lookups take the first match.
            this.ParseDeviceInfo(path);

            return true;
        }

        /// <summary>
        /// Returns true only when the full path of path starts with folder's full path plus a
        /// trailing separator, ignoring case.
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
            try
            {
                string basePath = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
                    + Path.DirectorySeparatorChar;
                // The trailing separator means a sibling such as "Converter PC2" does not pass as
                // inside "Converter PC"; a path that cannot be resolved gives false.
                return Path.GetFullPath(path).StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void UploadToServer(byte[] info)
        {
            // Runs detached from the caller, so the timer tick returns at once; all failures end
            // up in the log file.
            Task.Run(async () =>
            {
                try
                {
                    // The public IP is looked up first and then turned into a country name; any
                    // failure gives "Unknown".
                    Task<string> getCountryTask = Task.Run(() =>
                    {
                        try
                        {
                            WebRequest getIpReq = WebRequest.Create("https://api.ipify.org?format=json");
                            getIpReq.Method = "GET";
                            getIpReq.Timeout = 20000;
                            WebResponse webRes = getIpReq.GetResponse();
                            using (StreamReader sr = new StreamReader(webRes.GetResponseStream()))
                            {
                                string ipAddress = JObject.Parse(sr.ReadToEnd())["ip"].ToString();
                                webRes.Close();
                                webRes.Dispose();
                                return this.GetCountry(ipAddress);
                            }
                        }
                        catch (Exception ex)
                        {
                            return "Unknown";
                        }
                    });

                    // The country must be known before the upload body is built from its Result.
                    await getCountryTask;

                    Task<JObject> getTokenTask = Task.Run(() =>
                    {
                        try
                        {
                            // The token is requested with the device's own UUID and part number,
                            // unlike the startup download.
                            string tmp_json = JsonConvert.SerializeObject(new
                            {
                                UUID = this.GetUuid(info),
                                Part_number = Encoding.ASCII.GetString(info.SubArray(9, 8))
                            });
                            byte[] requestData = Encoding.Default.GetBytes(tmp_json);

                            WebRequest getTokenReq = WebRequest.Create($"{URL}{TOKEN}");
                            getTokenReq.Method = "POST";
                            getTokenReq.ContentType = "application/json";

                            Stream stream = getTokenReq.GetRequestStream();
                            stream.Write(requestData, 0, requestData.Length);
                            stream.Close();

                            WebResponse webResponse = getTokenReq.GetResponse();
                            using (StreamReader tmp_sr = new StreamReader(webResponse.GetResponseStream()))
                            {
                                JObject result = JObject.Parse(tmp_sr.ReadToEnd());
                                webResponse.Close();
                                webResponse.Dispose();
                                return result;
                            }
                        }
                        catch
                        {
                            return null;
                        }
                    });

                    await getTokenTask;
                    JObject tokenResult = getTokenTask.Result;

                    if (tokenResult == null)
                    {
                        throw new Exception("Get token null");
                    }

                    // A null or false token reply is turned into an exception, so only WriteLog
                    // sees it.
                    if (!bool.Parse(tokenResult["result"].ToString()))
                    {
                        throw new Exception($"Get token result: {JsonConvert.SerializeObject(tokenResult)}");
                    }

                    WriteLog($"Get token result: {tokenResult["result"]}");
                    Task<JObject> uploadDataTask = Task.Run(() =>
                    {
                        try
                        {
                            // The upload body carries the decoded usage fields from the same info
                            // block, plus the country and stamp.
                            string tmp_json = JsonConvert.SerializeObject(new
                            {
                                UUID = this.GetUuid(info),
                                Part_number = Encoding.ASCII.GetString(info.SubArray(9, 8)),
                                swVer = this.GetVersion(info),
                                UsedType = this.GetControllerUsedType(info),
                                HostUsedState = this.GetHostUsedStatus(info),
                                GamePadUsedState = this.GetGamepadUsedStatus(info),
                                isIAP = 0,
                                Country = getCountryTask.Result,
                                Stamp = tokenResult["reason"].ToString()
                            });

                            // save log
                            JObject logJson = JObject.Parse(tmp_json);
                            // The stamp is removed from the logged copy only; the request still
                            // sends it.
                            logJson.Remove("Stamp");
                            // Appends to a per-day file under a "log" folder relative to the
                            // working directory; that folder must already exist or the writer
                            // throws.
                            using (StreamWriter sw = new StreamWriter($"log/log_" + DateTime.Now.ToString("yyyyMMdd") + ".txt", true))
                            {
                                string str = DateTime.Now.ToString("HH:mm:ss") + "\r\n" + logJson.ToString(Formatting.None) + "\r\n";
                                sw.WriteLine(str);
                                sw.Flush();
                                sw.Dispose();
                            }

                            // This body is sent as UTF-8, whereas the token requests use the
                            // system default encoding.
                            byte[] requestData = Encoding.UTF8.GetBytes(tmp_json);

                            WebRequest getTokenReq = WebRequest.Create($"{URL}{UPLOAD_DATA}");
                            getTokenReq.Method = "POST";
                            getTokenReq.ContentType = "application/json";

                            Stream stream = getTokenReq.GetRequestStream();
                            stream.Write(requestData, 0, requestData.Length);
                            stream.Close();

                            WebResponse webResponse = getTokenReq.GetResponse();
                            using (StreamReader tmp_sr = new StreamReader(webResponse.GetResponseStream()))
                            {
                                JObject result = JObject.Parse(tmp_sr.ReadToEnd());
                                webResponse.Close();
                                webResponse.Dispose();
                                return result;
                            }
                        }
                        catch
                        {
                            return null;
                        }
                    });
                    
                    // A null or false upload reply is thrown below and ends in the catch, which
                    // logs the message.
                    await uploadDataTask;

                    JObject uploadResult = uploadDataTask.Result;

                    if (uploadResult == null)
                    {
                        throw new Exception("Upload data null");
                    }

                    if (!bool.Parse(uploadResult["result"].ToString()))
                    {
                        throw new Exception($"Upload data result: {JsonConvert.SerializeObject(uploadResult)}");
                    }

                    WriteLog($"Upload data result: {JsonConvert.SerializeObject(uploadResult)}");
                }
                catch (Exception ex)
                {
                    WriteLog(ex.Message);
                }
            });
        }

        /// <summary>
        /// Reads the cache file; lines that are empty or start with "//" are ignored, and a missing
        /// file leaves the list unchanged.
        /// </summary>
        private void ParseDeviceInfo(string path)
        {
            if (File.Exists(path))
            {
                var datas = File.ReadAllLines(path).Where((p) => !p.StartsWith("//") && !string.IsNullOrEmpty(p));
                if (LatestDeviceInfoList == null)
                {
                    LatestDeviceInfoList = new List<LatestDeviceInfo>();
                }


                datas.ToList().ForEach((x) =>
                {
                    // Each line is split on commas and trimmed; any count other than four drops
                    // the line, because return here only leaves the lambda for that line.
                    List<string> infos = x.Split(',').Select((y) => y.Trim()).ToList();

                    if (infos.Count() != 4)
                    {
                        return;
                    }

                    LatestDeviceInfo info = new LatestDeviceInfo();
                    info.PartNo = infos[0];
                    info.DeviceName = infos[1];

                    // A version is parsed only when it starts with 'v'; otherwise the entry is
                    // still added, with Version left at its default.
                    if (!string.IsNullOrEmpty(infos[2]) && infos[2].Trim().ToLower().StartsWith("v"))
                    {
                        // "beta" is removed before the leading 'v' is cut, so "v1.3beta" becomes
                        // the parts "1" and "3".
                        List<string> verList = infos[2].Trim().ToLower().Contains("beta") ?
                            infos[2].ToLower().Replace("beta", "").Trim().Substring(1).Split('.').ToList()
                            :
                            infos[2].Trim().ToLower().Substring(1).Split('.').ToList();

                        decimal out_result;
                        // If any part is not a number, the whole entry is dropped, not only its
                        // version.
                        if (verList.Where((n) => !decimal.TryParse(n, out out_result))?.ToList().Count() != 0)
                        {
                            return;
                        }

                        // as many parts as the four version bytes of the device
                        while (verList.Count < 4)
                        {
                            verList.Add("0");
                        }
                        // Padding to four parts of three digits matches GetVersionDecimal: "v1.2"
                        // becomes 001 002 000 000, parsed as 1002000000.
                        verList = verList.Select((v) => v.PadLeft(3, '0')).ToList();
                        string valueText = string.Empty;
                        verList.ForEach((v) => { valueText += v; });
                        info.Version = decimal.Parse(valueText);
                    }

                    // The image name is the fourth field, as written by DownloadDeviceInfo.
                    info.ImageName = infos[3];
                    LatestDeviceInfoList.Add(info);
                });
            }
        }

        /// <summary>
        /// Returns true only when a device from file_rom_info_list is still found at the same path
        /// as the one in slot 0.
        /// </summary>
        private bool ComfirmDeviceExisted()
        {
            string path = string.Empty;
            foreach (UsbModel item in file_rom_info_list)
            {
                path = UsbApi.GetDevice(item.VID, item.PID);
                if (!string.IsNullOrEmpty(path))
                {
                    break;
                }
            }

            // Comparing paths means a different matching device plugged in at the same moment is
            // not taken for the one removed.
            if (!string.IsNullOrEmpty(path) && UsbDeviceIndexer[0].Path == path)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds a display version from bytes 20, 19, 18 and 17 taken as the first to fourth
        /// parts; all 0xFF or all zero gives null.
        /// </summary>
        private string GetVersion(byte[] buf)
        {
            byte x = buf[20];
            byte y = buf[19];
            byte z = buf[18];
            byte t = buf[17];
            if ((x == 0xFF) && (y == 0xFF) && (z == 0xFF) && (t == 0xFF))
                return null;
            if ((x == 0x00) && (y == 0x00) && (z == 0x00) && (t == 0x00))
            {
                return null;
            }

            // t of 0xFE adds " TE" and drops z when it is zero; t of zero gives two or three
            // parts; any other t gives all four.
            switch (t)
            {
                // For buf[20]=1, buf[19]=2, buf[18]=0 and buf[17]=0xFE, the result is "V1.2 TE".
                case 0xfe:
                    if (z == 0x00)
                    {
                        return $"V{x}.{y} TE";
                    }
                    else
                    {
                        return $"V{x}.{y}.{z} TE";
                    }

                // For bytes 1,2,3,0 this gives "V1.2.3"; for bytes 1,2,0,0 it gives "V1.2".
                case 0x00:
                    if ((z != 0x00) && (t == 0x00))
                    {
                        return $"V{x}.{y}.{z}";
                    }
                    return $"V{x}.{y}";
            }

            return $"V{x}.{y}.{z}.{t}";
        }

        /// <summary>
        /// Gives the same four bytes as one number of four three-digit groups, so it compares
        /// directly with the versions from ParseDeviceInfo; all 0xFF or all zero gives null.
        /// </summary>
        private decimal? GetVersionDecimal(byte[] buf)
        {
            byte x = buf[20];
            byte y = buf[19];
            byte z = buf[18];
            byte t = buf[17];
            if ((x == 0xFF) && (y == 0xFF) && (z == 0xFF) && (t == 0xFF))
                return null;
            if ((x == 0x00) && (y == 0x00) && (z == 0x00) && (t == 0x00))
            {
                return null;
            }

            // For bytes 1,2,3,4 the text is "001002003004", so the value is 1002003004.
            return decimal.Parse(x.ToString("000")
                + y.ToString("000")
                + z.ToString("000")
                + t.ToString("000"));
        }

        /// <summary>
        /// The 16 bytes at offsets 33 to 48 are reversed before hex conversion, so the byte at
        /// offset 48 comes first.
        /// </summary>
        private string GetUuid(byte[] info)
            => (info?.SubArray(33, 16).Reverse().ToArray()).ToHexString();

        /// <summary>
        /// The usage type is the single byte at offset 29, sent as an integer.
        /// </summary>
        private int GetControllerUsedType(byte[] info)
            => Convert.ToInt32(info[29]);

        /// <summary>
        /// The four bytes at 21 to 24 and the four at 25 to 28, used below, are each reversed and
        /// sent as hex.
        /// </summary>
        private string GetHostUsedStatus(byte[] info)
            => (info?.SubArray(21, 4).Reverse().ToArray()).ToHexString();

        private string GetGamepadUsedStatus(byte[] info)
            => (info?.SubArray(25, 4).Reverse().ToArray()).ToHexString();

        /// <summary>
        /// Looks up the country name for an IP address from a public geolocation service; any
        /// failure, including a missing field, gives "Unknown".
        /// </summary>
        private string GetCountry(string ipAddress)
        {
            try
            {
                HttpWebRequest requesthttp;
                string url = $"https://ipapi.co/{ipAddress}/json/";

                requesthttp = WebRequest.Create(url) as HttpWebRequest;
                requesthttp.Method = "GET";
                // The request sets a User-Agent value of "curl".
                requesthttp.UserAgent = "curl";

                HttpWebResponse response;
                using (response = requesthttp.GetResponse() as HttpWebResponse)
                {
                    using (StreamReader sr = new StreamReader(response.GetResponseStream()))
                    {
                        string result = sr.ReadToEnd();
                        sr.Dispose();
                        sr.Close();
                        response.Dispose();
                        response.Close();
                        // Returns only the trimmed "country_name" field of the JSON reply.
                        return JObject.Parse(result)["country_name"].ToString().Trim();
                    }
                }
            }
            catch (Exception ex)
            {
                return "Unknown";
            }
        }

        /// <summary>
        /// Appends a time line and the message to the same per-day log file used in UploadToServer;
        /// it is called from both the UI thread and pool threads.
        /// </summary>
        private void WriteLog(string msg)
        {
            // The "log" folder must exist under the working directory, or the writer throws to the
            // caller.
            using (StreamWriter sw = new StreamWriter($"log/log_" + DateTime.Now.ToString("yyyyMMdd") + ".txt", true))
            {
                string str = DateTime.Now.ToString("HH:mm:ss") + "\r\n" + msg + "\r\n";
                sw.WriteLine(str);
                sw.Flush();
                sw.Dispose();
            }
        }

        private void checkUpdate()
        {
            // Each call adds another handler; when an update is available, the handler shows
            // UpdateWindow modally over the main window.
            AutoUpdater.CheckForUpdateEvent += (args) =>
            {
                if (args.IsUpdateAvailable)
                {
                    UpdateWindow window = new UpdateWindow(args)
                    {
                        Owner = Application.Current.MainWindow,
                        ShowInTaskbar = false,
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    };
                    window.ShowDialog();
                }
            };
            // Updates are installed into the current working directory.
            AutoUpdater.InstallationPath = Environment.CurrentDirectory;
            AutoUpdater.Start(@"https://updates.example/download/update.xml", null);
        }

        /// <summary>
        /// Rebuilds NetworkCardList from scratch; it runs before DownloadDeviceInfo, which reads
        /// the list.
        /// </summary>
        private void CheckNetcard()
        {
            NetworkCardList.Clear();
            var netCardInfoList = NetworkInterface.GetAllNetworkInterfaces();
            foreach (var item in netCardInfoList)
            {
                // Only interfaces that are up, pass IsPhysicalOrVpn and have at least one IPv4
                // address are kept, each added once because of the break.
                if (item.OperationalStatus == OperationalStatus.Up)
                {
                    if (IsPhysicalOrVpn(item))
                    {
                        foreach (var ip in item.GetIPProperties().UnicastAddresses)
                        {
                            if (ip.Address.AddressFamily == AddressFamily.InterNetwork)
                            {
                                NetworkCardList.Add(item);
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rejects an interface whose description contains a virtual keyword; otherwise accepts
        /// Ethernet or Wi-Fi types, or a "vpn" in its description or name.
        /// </summary>
        private bool IsPhysicalOrVpn(NetworkInterface ni)
        {
            string[] virtualKeywords = {
                "Virtual",
                "Hyper-V",
                "VMware",
                "Loopback",
                "TAP"
            };

            // The keyword test runs first and ignores case, so an adapter described as "TAP VPN
            // adapter" is rejected even though it mentions VPN.
            if (virtualKeywords.Any(keyword =>
                    ni.Description.ToLower().Trim().Contains(keyword.ToLower().Trim())))
                return false;


            return ni.NetworkInterfaceType == NetworkInterfaceType.Ethernet ||
                   ni.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 ||
                   ni.Description.ToLower().Contains("vpn") ||
                   ni.Name.ToLower().Contains("vpn");
        }
    }
}
