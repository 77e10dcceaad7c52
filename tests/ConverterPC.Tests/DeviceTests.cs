/*
 * Each test opens a fresh UsbApi, finds the converter by vendor and product id in the constructor,
 * and disposes it afterwards while clearing the static progress hook. Most jobs first call
 * SyncPackNo to align the packet counter passed by ref. They then run one command and check its
 * result against what the device returns. The tests cover identification, settings round trips
 * with progress reporting, live gamepad reports, failure on a wrong path, and leaving the
 * converter's mode.
 */
using System;
using System.Linq;
using System.Text;
using ConverterPC.device;
using Xunit;

namespace ConverterPC.Tests
{
    /// <summary>
    /// The device jobs, through Commands and UsbApi as MainWindow and DeviceWriteReadWindow call them,
    /// against the converter of stubs/libio
    /// </summary>
    public class DeviceTests : IDisposable
    {
        private const int VID = 0x0C12;
        private const int PID = 0x0E33;

        private readonly UsbApi usb = new UsbApi();
        private readonly string path;

        public DeviceTests()
        {
            path = usb.GetDevice(VID, PID);
        }

        public void Dispose()
        {
            // ProgressRate is static, so a handler left by one test would go on writing into
            // another test's captured local.
            Commands.ProgressRate = null;
            usb.Dispose();
        }

        [Fact]
        public void ConverterIsDetectedAndIdentified()
        {
            int packNo = 0;

            Assert.False(string.IsNullOrEmpty(path));
            Assert.True(Commands.SyncPackNo(usb, path, ref packNo));
            byte[] info = Commands.GetDeviceInfo(usb, path, ref packNo);

            Assert.StartsWith("ZP", Encoding.ASCII.GetString(info.SubArray(9, 8)));
            Assert.Equal(new byte[] { 0, 0, 2, 1 }, info.SubArray(17, 4));
            // An id pair no device answers to yields null rather than a path.
            Assert.Null(usb.GetDevice(0x0416, 0x3f00));
        }

        [Fact]
        public void WrittenSettingsReadBack()
        {
            // 1344 bytes is 24 packets of 56, and i * 7 wraps when cast to byte, so neighbouring
            // packets carry different values.
            byte[] settings = Enumerable.Range(0, 1344).Select(i => (byte)(i * 7)).ToArray();
            double progress = 0;
            Commands.ProgressRate = rate => progress = rate;

            int packNo = 0;
            Commands.SyncPackNo(usb, path, ref packNo);
            Assert.True(Commands.WriteData(usb, path, settings, ref packNo));
            Assert.Equal(100, progress);

            progress = 0;
            // The counter is reset and resynced before each job, so the read starts its own
            // numbering.
            packNo = 0;
            Commands.SyncPackNo(usb, path, ref packNo);
            byte[] read = Commands.ReadData(usb, path, ref packNo);

            Assert.Equal(settings, read);
            Assert.Equal(100, progress);

            // a length that is no multiple of the 56 bytes a packet carries
            byte[] shorter = settings.SubArray(0, 1000);
            packNo = 0;
            Commands.SyncPackNo(usb, path, ref packNo);
            Assert.True(Commands.WriteData(usb, path, shorter, ref packNo));
            packNo = 0;
            Commands.SyncPackNo(usb, path, ref packNo);
            Assert.Equal(shorter, Commands.ReadData(usb, path, ref packNo));
        }

        [Fact]
        public void LiveGamepadDataFlowsUntilDisabled()
        {
            int packNo = 0;
            Assert.True(Commands.EnableGamepadDataRealTime(usb, path, ref packNo));

            byte[] report = Commands.ReadGamepadData(usb, path);
            Assert.Equal(0xA1, report[1]);

            packNo = 0;
            Assert.True(Commands.DisableGamepadDataRealTime(usb, path, ref packNo));
            Assert.Null(Commands.ReadGamepadData(usb, path));
        }

        [Fact]
        public void PathThatIsNotTheDeviceFails()
        {
            int packNo = 0;
            string other = path + "-other";

            // Opening a path that names no device throws from SyncPackNo, whereas ReadData reports
            // the same failure as null.
            Exception ex = Assert.Throws<Exception>(() => Commands.SyncPackNo(usb, other, ref packNo));
            Assert.Equal("USB open failed.", ex.Message);
            Assert.Null(Commands.ReadData(usb, other, ref packNo));
        }

        [Fact]
        public void EndModeLeavesTheConverterUnplugged()
        {
            int packNo = 0;
            Commands.SyncPackNo(usb, path, ref packNo);

            Assert.True(Commands.EndMode(usb, path, ref packNo));
            // After EndMode the converter no longer enumerates under the same ids.
            Assert.Null(usb.GetDevice(VID, PID));
        }
    }
}
