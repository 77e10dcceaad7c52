/*
 * Keeps a WPF window inside the work area of its nearest monitor. The window's handle leads
 * through user32 to that monitor. The monitor's work rectangle, in device pixels, is converted to
 * WPF units with the window's composition transform. The window's maximum size, its size and then
 * its position are clamped to that rectangle.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace ScreenScale
{
    public static class ScreenScaleHelper
    {
        /// <summary>
        /// Flag for MonitorFromWindow: return the nearest monitor, not null, when the window lies
        /// on no monitor.
        /// </summary>
        private const int MONITOR_DEFAULTTONEAREST = 2;

        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct MONITORINFO
        {
            public int cbSize;
            public RECT rcMonitor;
            public RECT rcWork;
            public int dwFlags;
        }

        [DllImport("user32.dll")]
        private static extern IntPtr MonitorFromWindow(IntPtr hwnd, int flags);

        [DllImport("user32.dll")]
        private static extern bool GetMonitorInfo(IntPtr monitor, ref MONITORINFO info);

        /// <summary>
        /// Fits the window into its monitor's work area at the current DPI
        /// </summary>
        public static void DoAdjust(Window window)
        {
            HwndSource source = PresentationSource.FromVisual(window) as HwndSource;
            // A window that has no presentation source yet has no handle or transform, so it is
            // left unchanged.
            if (source?.CompositionTarget == null)
            {
                return;
            }

            // GetMonitorInfo needs cbSize set to accept the structure.
            MONITORINFO info = new MONITORINFO { cbSize = Marshal.SizeOf(typeof(MONITORINFO)) };
            if (!GetMonitorInfo(MonitorFromWindow(source.Handle, MONITOR_DEFAULTTONEAREST), ref info))
            {
                return;
            }

            // device pixels to device-independent units
            Matrix toDip = source.CompositionTarget.TransformFromDevice;
            // The work area leaves out the taskbar; at 150% scaling the transform divides by 1.5,
            // so a 1920-pixel width becomes 1280 units.
            Point topLeft = toDip.Transform(new Point(info.rcWork.Left, info.rcWork.Top));
            Point bottomRight = toDip.Transform(new Point(info.rcWork.Right, info.rcWork.Bottom));
            Rect work = new Rect(topLeft, bottomRight);

            window.MaxWidth = work.Width;
            window.MaxHeight = work.Height;
            if (window.Width > work.Width)
            {
                window.Width = work.Width;
            }
            if (window.Height > work.Height)
            {
                window.Height = work.Height;
            }
            // A NaN position or size means it is unset, and clamping is skipped. Min keeps the
            // right edge inside, then Max keeps the left edge visible: with work 0-1280, Width 400
            // and Left 1000, Left becomes 880.
            if (!double.IsNaN(window.Left) && !double.IsNaN(window.Width))
            {
                window.Left = Math.Max(work.Left, Math.Min(window.Left, work.Right - window.Width));
            }
            if (!double.IsNaN(window.Top) && !double.IsNaN(window.Height))
            {
                window.Top = Math.Max(work.Top, Math.Min(window.Top, work.Bottom - window.Height));
            }
        }
    }
}
