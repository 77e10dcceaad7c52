/*
 * Wraps a handle from a native USB library in a disposable managed class. The constructor creates
 * one native instance, each public method passes that handle to the matching native export, and
 * Dispose or the finalizer releases it once and zeroes the field. GetDevice's string result can be
 * passed straight to Open, which turns a null result into false without calling native code.
 */
#nullable disable

#region

using System;
using System.Runtime.InteropServices;

#endregion

namespace ConverterPC.device
{
    public class UsbApi : IDisposable
    {
        /// <summary>
        /// Native instance handle created once in the constructor; it is set to IntPtr.Zero when
        /// released, so a second Dispose does nothing.
        /// </summary>
        private IntPtr usb;

        [DllImport("Libio.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "CreateInstance")]
        private static extern IntPtr CreateInstance();

        [DllImport("Libio.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "DisposeInstance")]
        private static extern void DisposeInstance(IntPtr usb);

        [DllImport("Libio.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode,
            EntryPoint = "GetDevice")]
        private static extern IntPtr GetDevice(IntPtr usb, int vid, int pid);

        [DllImport("Libio.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, EntryPoint = "Open")]
        private static extern bool Open(IntPtr usb, string path);

        [DllImport("Libio.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "Close")]
        private static extern void Close(IntPtr usb);

        [DllImport("Libio.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "Write")]
        private static extern bool Write(IntPtr usb, byte[] data, int length);

        [DllImport("Libio.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "Read")]
        private static extern bool Read(IntPtr usb, byte[] buffer, int length);

        [DllImport("Libio.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetErrorCode")]
        private static extern uint GetErrorCode(IntPtr usb);

        public UsbApi()
        {
            usb = CreateInstance();
        }

        ~UsbApi()
        {
            Dispose(false);
        }

        public string GetDevice(int vid, int pid)
        {
            // A null pointer from the native call becomes a null string through
            // Marshal.PtrToStringAuto, which on Windows reads the pointer as UTF-16.
            return Marshal.PtrToStringAuto(GetDevice(usb, vid, pid));
        }

        public bool Open(string path)
        {
            if (path == null) return false;
            return Open(usb, path);
        }

        public void Close()
        {
            // Any exception from the native close is caught and ignored, so Close never throws.
            try
            {
                Close(usb);
            }
            catch (Exception)
            {
            }
        }

        public bool Write(byte[] data)
        {
            return Write(usb, data, data.Length);
        }

        public byte[] Read(int length)
        {
            // Allocates a fresh buffer of the requested length on each call and returns null, not
            // a partly filled buffer, when the native read reports failure.
            var data = new byte[length];
            if (!Read(usb, data, length)) return null;
            return data;
        }

        public ulong GetErrorCode()
        {
            return GetErrorCode(usb);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// bDisposing is true when called from Dispose and false when called from the finalizer.
        /// The handle check makes the release happen only once, and SuppressFinalize runs only on
        /// the explicit path, so a disposed object skips finalization.
        /// </summary>
        protected virtual void Dispose(bool bDisposing)
        {
            if (usb != IntPtr.Zero)
            {
                DisposeInstance(usb);
                usb = IntPtr.Zero;
            }

            if (bDisposing) GC.SuppressFinalize(this);
        }
    }
}
