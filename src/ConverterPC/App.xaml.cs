/*
 * Keeps the program to one running copy, sets how it scales on high-DPI screens, and creates its
 * working folders before the main window starts. The mutex is created first and held until exit; a
 * second copy only brings the first copy's window forward and shuts down.
 */
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;

namespace ConverterPC {
    /// <summary>
    /// App.xaml 的互動邏輯
    /// </summary>
    public partial class App : Application {
        public const string PROFILES = "Profiles";

        private static readonly System.IntPtr DPI_AWARENESS_CONTEXT_PER_MONITOR_AWARE_V2 = new System.IntPtr(-4);
        /// <summary>
        /// Set once in OnStartup and disposed in OnExit.
        /// </summary>
        private static Mutex mutex = null;

        [DllImport("user32.dll")]
        private static extern bool SetProcessDpiAwarenessContext(System.IntPtr dpiFlag);
        [DllImport("user32.dll")]
        private static extern bool SetProcessDPIAware();
        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(System.IntPtr hWnd);
        [DllImport("user32.dll")]
        private static extern bool ShowWindow(System.IntPtr hWnd, int nCmdShow);
        
        protected override void OnStartup(StartupEventArgs e) {
            // 禁止啟動兩次
            mutex = new Mutex(true, Process.GetCurrentProcess().ProcessName, out bool ret);
            if (!ret) {
                using (Process cur = Process.GetCurrentProcess()) {
                    foreach (Process p in Process.GetProcessesByName(cur.ProcessName)) {
                        if (p.Id != cur.Id) {
                            // 9 is the ShowWindow restore command, so a minimized window is shown
                            // again.
                            ShowWindow(p.MainWindowHandle, 9);
                            SetForegroundWindow(p.MainWindowHandle);
                        }
                        p.Dispose();
                    }
                }
                Shutdown();
                // Returning here skips base.OnStartup and AppInit for the second copy.
                return;
            }

            // Windows 10 or later gets per-monitor scaling; older systems get the older
            // whole-process DPI awareness.
            if (OSVersion.GetRealOSVersion().Major >= 10) {
                SetProcessDpiAwarenessContext(DPI_AWARENESS_CONTEXT_PER_MONITOR_AWARE_V2);
            } else {
                SetProcessDPIAware();
            }

            base.OnStartup(e);
            AppInit();
        }

        protected override void OnExit(ExitEventArgs e) {
            mutex.Dispose();
            base.OnExit(e);
        }

        private void AppInit() {
            // Relative paths resolve against the current working directory.
            if (!Directory.Exists(PROFILES)) {
                Directory.CreateDirectory(PROFILES);
            }
            if (!Directory.Exists("log")) {
                // The hidden attribute is set only when the folder is first created.
                Directory.CreateDirectory("log").Attributes = FileAttributes.Hidden | FileAttributes.Directory; // 隱藏檔案 // log資料夾
            }
        }
    }
}
