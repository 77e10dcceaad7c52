/*
 * Holds static helpers the windows share. One renames a profile XML file under App.PROFILES and
 * shows a message when the name is taken. Another waits while the current thread's dispatcher goes
 * on processing messages. A third registers a window handle for device-interface change
 * notifications through user32. The methods share no state and need no order of calls.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Threading;

namespace ConverterPC
{
    public static class Globals
    {
        #region Device notification

        private const int DBT_DEVTYP_DEVICEINTERFACE = 5;
        private const int DEVICE_NOTIFY_WINDOW_HANDLE = 0x0;
        private const int DEVICE_NOTIFY_ALL_INTERFACE_CLASSES = 0x4;

        [StructLayout(LayoutKind.Sequential)]
        private struct DEV_BROADCAST_DEVICEINTERFACE
        {
            public int dbcc_size;
            public int dbcc_devicetype;
            public int dbcc_reserved;
            public Guid dbcc_classguid;
            public short dbcc_name;
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr RegisterDeviceNotification(IntPtr recipient, IntPtr notificationFilter, int flags);

        #endregion

        /// <summary>
        /// Renames Profiles/{oldName}.xml to Profiles/{newName}.xml
        /// </summary>
        public static bool DoRename(string oldName, string newName)
        {
            // Whitespace-only names are refused before any file is touched, as the test renaming
            // to " " shows.
            if (string.IsNullOrWhiteSpace(newName))
            {
                return false;
            }

            string newPath = $"{App.PROFILES}/{newName}.xml";
            // a change of case only names the same file where names ignore case
            if (File.Exists(newPath) && !string.Equals(oldName, newName, StringComparison.OrdinalIgnoreCase))
            {
                ShowNameTaken(newName);
                return false;
            }

            // File.Move throws when the old file is missing, so the caller gets an exception
            // rather than false.
            File.Move($"{App.PROFILES}/{oldName}.xml", newPath);
            return true;
        }

        private static void ShowNameTaken(string name)
        {
            MessageBox.Show($"{name} {Properties.Resources.MsgText_1}", Properties.Resources.Title, MessageBoxButton.OK);
        }

        /// <summary>
        /// Waits while the dispatcher keeps pumping
        /// </summary>
        public static void Delay(int milliseconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // The loop returns at once for zero or negative milliseconds.
            while (watch.ElapsedMilliseconds < milliseconds)
            {
                // Each pass pushes a nested frame that ends once the dispatcher reaches
                // Background-priority work, so pending input and rendering run before the elapsed
                // time is checked again.
                DispatcherFrame frame = new DispatcherFrame();
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,
                    new DispatcherOperationCallback(f =>
                    {
                        ((DispatcherFrame)f).Continue = false;
                        return null;
                    }), frame);
                Dispatcher.PushFrame(frame);
            }
        }

        /// <summary>
        /// Lets the window receive WM_DEVICECHANGE for every device interface
        /// </summary>
        public static IntPtr RegisterUsbDeviceNotification(IntPtr hwnd)
        {
            DEV_BROADCAST_DEVICEINTERFACE filter = new DEV_BROADCAST_DEVICEINTERFACE
            {
                dbcc_devicetype = DBT_DEVTYP_DEVICEINTERFACE
            };
            // dbcc_size must carry the marshalled size of the structure for the call to accept the
            // filter.
            filter.dbcc_size = Marshal.SizeOf(filter);

            IntPtr buffer = Marshal.AllocHGlobal(filter.dbcc_size);
            try
            {
                Marshal.StructureToPtr(filter, buffer, false);
                // With DEVICE_NOTIFY_ALL_INTERFACE_CLASSES the class GUID in the filter is
                // ignored, so notifications come for every interface class; a zero handle means
                // registration failed.
                return RegisterDeviceNotification(hwnd, buffer, DEVICE_NOTIFY_WINDOW_HANDLE | DEVICE_NOTIFY_ALL_INTERFACE_CLASSES);
            }
            finally
            {
                // The buffer is freed whether registration succeeds or throws.
                Marshal.FreeHGlobal(buffer);
            }
        }
    }
}
