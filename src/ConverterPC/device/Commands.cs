/*
 * Sends numbered 65-byte command packets to a USB device and matches each reply by its packet
 * number. The device is opened at the start of each public command and closed before it returns.
 * Request/reply commands share one rule: the request carries packNo, the reply must carry packNo +
 * 1, and the caller's counter is left one past the reply. ReadData and WriteData move a block
 * larger than one packet. They do it in rounds of request, matching reply, and checksum of what
 * was sent or received, with 50 ms pauses between rounds. ProgressRate reports the percentage done
 * for those two transfers.
 */
using System;
using System.Linq;

namespace ConverterPC.device
{
    class Commands
    {
        /// <summary>
        /// Static, so one handler serves every caller; ReadData and WriteData invoke it with a
        /// value from 0 to 100.
        /// </summary>
        public static Action<double> ProgressRate;

        /// <summary>
        /// 同步指令
        /// </summary>
        public static bool SyncPackNo(UsbApi device, string devicePath, ref int packNo)
        {
            // An open failure throws before any packet is built, so there is nothing to close on
            // that path.
            var isOpen = device.Open(devicePath);
            if (!isOpen)
            {
                throw new Exception("USB open failed.");
            }

            byte[] wBuffer = new byte[65];
            wBuffer[1] = 0xA4;
            // Only the low byte of packNo goes out, in both byte 5 and byte 9; for example, packNo
            // 300 is sent as 44 (300 & 0xFF).
            wBuffer[5] = (byte)(packNo);
            wBuffer[9] = (byte)(packNo);

            var w = device.Write(wBuffer);
            if (!w)
            {
                device.Close();
                throw new Exception("Write byte array failed.");
            }

            // The reply must carry the next number. With packNo 10 the request goes out as 10, the
            // reply is awaited as 11, and the caller is left holding 12.
            packNo++;
            var rBuffer = ReadCheckPackNo(device, ref packNo, 500);
            if (rBuffer == null)
            {
                device.Close();
                throw new Exception("Receive buffer is null.");
            }
            packNo++;

            device.Close();
            // Every path that does not throw returns true, so failures reach the caller only as
            // exceptions.
            return true;
        }

        /// <summary>
        /// 固件信息
        /// </summary>
        public static byte[] GetDeviceInfo(UsbApi device, string devicePath, ref int packNo)
        {
            var isOpen = device.Open(devicePath);
            if (!isOpen)
            {
                throw new Exception("USB open failed.");
            }

            byte[] wBuffer = new byte[65];
            wBuffer[1] = 0xA6;
            wBuffer[2] = 1;
            wBuffer[5] = (byte)packNo;
            // packNo is spread little-endian over bytes 5 to 8; for example, 0x01020304 becomes 04
            // 03 02 01.
            wBuffer[6] = (byte)(packNo >> 8);
            wBuffer[7] = (byte)(packNo >> 16);
            wBuffer[8] = (byte)(packNo >> 24);

            var w = device.Write(wBuffer);
            if (w)
            {
                packNo++;

                // A missing reply is not an error here. rBuffer may be null and is returned as is,
                // yet packNo still advances by two.
                var rBuffer = ReadCheckPackNo(device, ref packNo, 500);
                packNo++;

                device.Close();
                return rBuffer;
            }
            else
            {
                device.Close();
                // On a failed write the caller gets null and packNo is left unchanged.
                return null;
            }
        }

        /// <summary>
        /// 退出升级模式
        /// </summary>
        public static bool EndUpgrade(UsbApi device, string devicePath, int packNo)
        {
            var isOpen = device.Open(devicePath);
            if (!isOpen)
            {
                throw new Exception("USB open failed.");
            }

            byte[] wBuffer = new byte[65];
            wBuffer[1] = 0xAB;
            // packNo is taken by value, so the caller's counter is not advanced. No reply is read
            // after the write.
            wBuffer[5] = (byte)packNo;
            wBuffer[6] = (byte)(packNo >> 8);
            wBuffer[7] = (byte)(packNo >> 16);
            wBuffer[8] = (byte)(packNo >> 24);

            var w = device.Write(wBuffer);
            if (!w)
            {
                device.Close();
                throw new Exception("Write byte array failed.");
            }

            device.Close();
            return true;
        }

        /// <summary>
        /// 读取数据
        /// </summary>
        public static byte[] ReadData(UsbApi device, string devicePath, ref int packNo)
        {
            var isOpen = device.Open(devicePath);
            if (!isOpen)
            {
                // Unlike the other commands, an open failure yields null instead of an exception.
                return null;
            }

            byte[] wBuffer = new byte[65];
            Array.Clear(wBuffer, 0, wBuffer.Length);

            wBuffer[1] = 0xA8;
            wBuffer[2] = 1;
            wBuffer[5] = (byte)packNo;
            wBuffer[6] = (byte)(packNo >> 8);
            wBuffer[7] = (byte)(packNo >> 16);
            wBuffer[8] = (byte)(packNo >> 24);

            var w = device.Write(wBuffer);
            if (!w)
            {
                device.Close();
                throw new Exception("Write byte array failed.");
            }

            packNo++;
            var rBuffer = ReadCheckPackNo(device, ref packNo, 500);
            if (rBuffer == null)
            {
                device.Close();
                throw new Exception("Receive buffer null.");
            }
            packNo++;

            // The header reply gives the total data length little-endian in bytes 13 to 16; for
            // example, 0x64 0 0 0 means 100 bytes.
            int TotalLength = rBuffer[13] + (rBuffer[14] << 8) + (rBuffer[15] << 16) + (rBuffer[16] << 24);
            var packData = new byte[0];

            System.Threading.Thread.Sleep(50);
            while (true)
            {
                // Each round sends a packet with no command byte, only packNo and, in bytes 9 and
                // 10, the low 16 bits of the byte sum of the previous reply. The first round
                // therefore acknowledges the header reply.
                Array.Clear(wBuffer, 0, wBuffer.Length);
                wBuffer[5] = (byte)packNo;
                wBuffer[6] = (byte)(packNo >> 8);
                wBuffer[7] = (byte)(packNo >> 16);
                wBuffer[8] = (byte)(packNo >> 24);

                // The sum covers the whole reply, header bytes included.
                int checksum = GetChecksum(rBuffer);
                wBuffer[9] = (byte)checksum;
                wBuffer[10] = (byte)(checksum >> 8);

                w = device.Write(wBuffer);
                if (!w)
                {
                    device.Close();
                    throw new Exception("Write byte array failed.");
                }

                packNo++;
                rBuffer = ReadCheckPackNo(device, ref packNo, 500);
                if (rBuffer == null)
                {
                    device.Close();
                    throw new Exception("Receive buffer null.");
                }
                packNo++;

                //统计包数据长度
                packData = packData.Concat(rBuffer.SubArray(9, Math.Min(rBuffer.Length - 9, TotalLength - packData.Length))).ToArray();
                // The append keeps reply bytes from offset 9 on, capped at what is still missing.
                // With 65-byte replies each round adds 56 bytes, so a total of 100 arrives as 56
                // then 44, and progress reports 56% then 100%.
                ProgressRate?.Invoke((double)packData.Length / TotalLength * 100);

                if (packData.Length == TotalLength)
                {
                    // The closing packet acknowledges the last reply in bytes 9 and 10 and carries
                    // the byte sum of all assembled data in bytes 11 and 12. No reply is awaited
                    // after it.
                    Array.Clear(wBuffer, 0, wBuffer.Length);
                    wBuffer[5] = (byte)packNo;
                    wBuffer[6] = (byte)(packNo >> 8);
                    wBuffer[7] = (byte)(packNo >> 16);
                    wBuffer[8] = (byte)(packNo >> 24);

                    checksum = GetChecksum(rBuffer);
                    wBuffer[9] = (byte)checksum;
                    wBuffer[10] = (byte)(checksum >> 8);

                    // For example, data bytes 1, 2, 3 give 6 in byte 11 and 0 in byte 12.
                    checksum = GetChecksum(packData);
                    wBuffer[11] = (byte)checksum;
                    wBuffer[12] = (byte)(checksum >> 8);

                    w = device.Write(wBuffer);
                    if (!w)
                    {
                        device.Close();
                        throw new Exception("Write byte array failed.");
                    }

                    // Advanced by one only, because the closing packet has no reply.
                    packNo++;
                    break;
                }
                else if (packData.Length > TotalLength)
                {
                    device.Close();
                    throw new Exception(string.Format("Buffer length exceeds total Length {0}.", TotalLength));
                }
                else
                {
                    System.Threading.Thread.Sleep(50);
                }
            }

            device.Close();
            // The result holds exactly the total length announced by the device.
            return packData;
        }

        /// <summary>
        /// 写入数据
        /// </summary>
        public static bool WriteData(UsbApi device, string devicePath, byte[] dataBytes, ref int packNo)
        {
            var isOpen = device.Open(devicePath);
            if (!isOpen)
            {
                throw new Exception("USB open failed.");
            }

            // The announced length is the full array length, written little-endian into bytes 13
            // to 16 of the 0xA9 header.
            int TotalLength = dataBytes.Length;
            int wTotalLength = 0;

            byte[] wBuffer = new byte[65];
            Array.Clear(wBuffer, 0, wBuffer.Length);

            wBuffer[1] = 0xA9;
            wBuffer[2] = 1;
            wBuffer[5] = (byte)packNo;
            wBuffer[6] = (byte)(packNo >> 8);
            wBuffer[7] = (byte)(packNo >> 16);
            wBuffer[8] = (byte)(packNo >> 24);
            wBuffer[13] = (byte)TotalLength;
            wBuffer[14] = (byte)(TotalLength >> 8);
            wBuffer[15] = (byte)(TotalLength >> 16);
            wBuffer[16] = (byte)(TotalLength >> 24);

            var w = device.Write(wBuffer);
            if (!w)
            {
                device.Close();
                throw new Exception("Write byte array failed.");
            }

            Log(wBuffer);
            packNo++;
            var rBuffer = ReadCheckPackNo(device, ref packNo, 500);
            if (rBuffer == null)
            {
                device.Close();
                throw new Exception("Receive buffer null.");
            }

            Log(rBuffer);
            // The reply's bytes 1 and 2 must equal the byte sum of all 65 bytes just sent.
            if (!ConfirmChecksum(wBuffer, rBuffer))
            {
                device.Close();
                throw new Exception("Checksum is wrong.");
            }
            packNo++;

            System.Threading.Thread.Sleep(50);
            while (true)
            {
                Array.Clear(wBuffer, 0, wBuffer.Length);

                // Each packet has room for wBuffer.Length - 9 = 56 payload bytes. A shorter
                // remainder is sent zero-padded, since the buffer was cleared, so 120 bytes go out
                // as 56, 56 and 8. Exactly 56 left takes the full-size branch and also ends the
                // loop.
                if (TotalLength - wTotalLength < wBuffer.Length - 9)
                {
                    wBuffer[5] = (byte)packNo;
                    wBuffer[6] = (byte)(packNo >> 8);
                    wBuffer[7] = (byte)(packNo >> 16);
                    wBuffer[8] = (byte)(packNo >> 24);
                    Array.Copy(dataBytes.SubArray(wTotalLength, TotalLength - wTotalLength), 0, wBuffer, 9, (TotalLength - wTotalLength));
                    wTotalLength += (TotalLength - wTotalLength);
                }
                else
                {
                    wBuffer[5] = (byte)packNo;
                    wBuffer[6] = (byte)(packNo >> 8);
                    wBuffer[7] = (byte)(packNo >> 16);
                    wBuffer[8] = (byte)(packNo >> 24);
                    Array.Copy(dataBytes.SubArray(wTotalLength, wBuffer.Length - 9), 0, wBuffer, 9, (wBuffer.Length - 9));
                    wTotalLength += (wBuffer.Length - 9);
                }

                w = device.Write(wBuffer);
                if (!w)
                {
                    device.Close();
                    throw new Exception("Write byte array failed.");
                }

                Log(wBuffer);
                packNo++;
                rBuffer = ReadCheckPackNo(device, ref packNo, 500);
                if (rBuffer == null)
                {
                    device.Close();
                    throw new Exception("Receive buffer null.");
                }

                // Once the last chunk's reply is matched, the loop ends without comparing its
                // checksum and without a further packNo step. The caller's counter is left at that
                // reply's number.
                if (wTotalLength == TotalLength)
                {
                    ProgressRate?.Invoke((double)wTotalLength / TotalLength * 100);
                    break;
                }

                Log(rBuffer);
                if (!ConfirmChecksum(wBuffer, rBuffer))
                {
                    device.Close();
                    throw new Exception("Checksum is wrong.");
                }

                // For example, after the first of three chunks of 120 bytes this reports 56 / 120
                // × 100 ≈ 46.7.
                ProgressRate?.Invoke((double)wTotalLength / TotalLength * 100);
                packNo++;
                System.Threading.Thread.Sleep(50);
            }

            device.Close();
            return true;
        }

        #region ==================== Gamepad Data ====================

        /// <summary>
        /// Sends command 0xA1 with fixed values in bytes 3 and 4 and reads no reply, so packNo
        /// advances by one only.
        /// </summary>
        public static bool EnableGamepadDataRealTime(UsbApi device, string devicePath, ref int packNo)
        {
            var isOpen = device.Open(devicePath);
            if (!isOpen)
            {
                throw new Exception("USB open failed.");
            }

            byte[] wBuffer = new byte[65];
            wBuffer[1] = 0xA1;
            wBuffer[2] = 1;
            wBuffer[3] = 0xDD;
            wBuffer[4] = 0x78;
            wBuffer[5] = (byte)packNo;
            wBuffer[6] = (byte)(packNo >> 8);
            wBuffer[7] = (byte)(packNo >> 16);
            wBuffer[8] = (byte)(packNo >> 24);

            var w = device.Write(wBuffer);
            if (!w)
            {
                device.Close();
                throw new Exception("Write byte array failed.");
            }
            packNo++;

            device.Close();
            return true;
        }

        /// <summary>
        /// Same 0xA1 command, with the caller's bytes copied from offset 9. More than 56 bytes
        /// makes Array.Copy throw ArgumentException.
        /// </summary>
        public static bool EnableStickDataRealTime(UsbApi device, string devicePath, ref int packNo, params byte[] param)
        {
            var isOpen = device.Open(devicePath);
            if (!isOpen)
            {
                throw new Exception("USB open failed.");
            }

            byte[] wBuffer = new byte[65];
            wBuffer[1] = 0xA1;
            wBuffer[2] = 1;
            wBuffer[5] = (byte)packNo;
            wBuffer[6] = (byte)(packNo >> 8);
            wBuffer[7] = (byte)(packNo >> 16);
            wBuffer[8] = (byte)(packNo >> 24);

            Array.Copy(param, 0, wBuffer, 9, param.Length);

            var w = device.Write(wBuffer);
            if (!w)
            {
                device.Close();
                throw new Exception("Write byte array failed.");
            }

            packNo++;

            device.Close();
            return true;
        }

        /// <summary>
        /// A failed write returns false instead of throwing; a failed open still throws.
        /// </summary>
        public static bool DisableGamepadDataRealTime(UsbApi device, string devicePath, ref int packNo)
        {
            var isOpen = device.Open(devicePath);
            if (!isOpen)
            {
                throw new Exception("USB open failed.");
            }

            byte[] wBuffer = new byte[65];
            wBuffer[1] = 0xA2;
            wBuffer[2] = 1;
            wBuffer[5] = (byte)packNo;
            wBuffer[6] = (byte)(packNo >> 8);
            wBuffer[7] = (byte)(packNo >> 16);
            wBuffer[8] = (byte)(packNo >> 24);

            var w = device.Write(wBuffer);
            if (!w)
            {
                device.Close();
                return false;
            }
            packNo++;

            device.Close();
            return true;
        }

        /// <summary>
        /// A null or empty path returns null without touching the device. Otherwise one 65-byte
        /// read is passed back exactly as device.Read gives it.
        /// </summary>
        public static byte[] ReadGamepadData(UsbApi device, string devicePath)
        {
            if (string.IsNullOrEmpty(devicePath))
            {
                return null;
            }

            var isOpen = device.Open(devicePath);
            if (!isOpen)
            {
                throw new Exception("USB open failed.");
            }

            var gamepadData = device.Read(65);

            device.Close();
            return gamepadData;
        }

        #endregion

        /// <summary>
        /// 退出模式
        /// </summary>
        public static bool EndMode(UsbApi device, string devicePath, ref int packNo)
        {
            // Command 0xA7. packNo is passed by ref but never changed, and no reply is read.
            var isOpen = device.Open(devicePath);
            if (!isOpen)
            {
                throw new Exception("USB open failed.");
            }

            byte[] wBuffer = new byte[65];
            wBuffer[1] = 0xA7;
            wBuffer[5] = (byte)packNo;
            wBuffer[6] = (byte)(packNo >> 8);
            wBuffer[7] = (byte)(packNo >> 16);
            wBuffer[8] = (byte)(packNo >> 24);

            var w = device.Write(wBuffer);
            if (!w)
            {
                device.Close();
                return false;
            }

            device.Close();
            return true;
        }

        #region ==================== private methods ====================

        /// <summary>
        /// 确认包序号是否一致
        /// </summary>
        private static byte[] ReadCheckPackNo(UsbApi device, ref int PackNo, int retry = 500)
        {
            // Allows up to retry + 1 reads, 501 by default. A null read and a packet with the
            // wrong number each use one attempt, and mismatched packets are dropped.
            var retryCount = 0;
            while (retryCount <= retry)
            {
                var buffer = device.Read(65);
                if (buffer == null)
                {
                    retryCount++;
                    continue;
                }
                else
                {
                    // Only bytes 5 to 7 are compared, as a 24-bit little-endian number; for
                    // example, 0x0B 0x00 0x00 matches PackNo 11.
                    var getPackNo = buffer[5] + (buffer[6] << 8) + (buffer[7] << 16);
                    if (getPackNo == PackNo)
                    {
                        return buffer;
                    }
                    else
                    {
                        retryCount++;
                        continue;
                    }
                }
            }
            // Null tells callers that every attempt was used without a matching packet.
            return null;
        }

        /// <summary>
        /// A plain byte sum as int. A 65-byte buffer peaks at 65 × 255 = 16575, which fits the two
        /// bytes callers send.
        /// </summary>
        private static int GetChecksum(byte[] buf)
        {
            int sum = 0;
            foreach (var item in buf)
            {
                sum += item;
            }

            return sum;
        }

        private static void Log(byte[] data)
        {
        }

        private static bool ConfirmChecksum(byte[] wBuffer, byte[] rBuffer)
        {
            var wChecksum = 0;
            foreach (var item in wBuffer)
            {
                wChecksum += item;
            }

            // The reply's checksum is little-endian in bytes 1 and 2; for example, a sent sum of
            // 300 matches reply bytes 0x2C 0x01.
            var rChecksum = rBuffer[1] + (rBuffer[2] << 8);

            return wChecksum == rChecksum;
        }

        #endregion

    }
}
