/*
 * Fixed one-slot store for PlugDeviceInfo, reached through an integer indexer. Any index other
 * than 0 reads as null, and writes to it are ignored without error. Callers therefore can neither
 * grow the store nor get an out-of-range exception.
 */
namespace ConverterPC.models
{
    /// <summary>
    /// USB 设备操作的历史记录有一个游戏手柄设备。
    /// </summary>
    public class UsbDeviceIndexer
    {
        /// <summary>
        /// 目前的最大连接端口是晰月
        /// </summary>
        private const int size = 1;
        public PlugDeviceInfo this[int index]
        {
            get
            {
                if (index < 0 || index >= size) return null;
                return deviceInfos[index];
            }
            set
            {
                if (index >= 0 && index < size)
                {
                    deviceInfos[index] = value;
                }
            }
        }

        /// <summary>
        /// 第 0 项： Bramezo 晰月
        /// </summary>
        private PlugDeviceInfo[] deviceInfos = new PlugDeviceInfo[size];
    }
}
