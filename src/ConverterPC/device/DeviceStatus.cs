/*
 * Declares two enums naming device states and device-info steps.
 */
namespace ConverterPC.device
{
    public enum DeviceStatus
    {
        NORMAL,
        DEVICE_PLUG
    }

    public enum DeviceInfoStatus
    {
        READ,
        SYNC,
        RESET
    }
}
