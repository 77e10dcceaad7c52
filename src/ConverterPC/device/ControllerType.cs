/*
 * Controller types, with XB as 0 and the rest numbered in order.
 */
namespace ConverterPC.device
{
    public enum ControllerType
    {
        XB = 0,
        PS,
        SW,
        X360,
        XBOX
    }
}
