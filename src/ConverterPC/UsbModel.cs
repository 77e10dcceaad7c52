/*
 * Plain data holder for two settable integers, VID and PID, with no validation.
 */
namespace ConverterPC
{
    class UsbModel 
    {

     public int VID { get; set; }
     public int PID { get; set; }

    }
}
