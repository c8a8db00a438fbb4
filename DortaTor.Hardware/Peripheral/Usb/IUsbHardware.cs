/*
 * Defines USB hardware, adding the bus speed it reports.
 */
namespace DortaTor.Hardware.Peripheral.Usb
{
    public enum UsbSpeed
    {
        Original,
        HiSpeed
    }
    public interface IUsbHardware : IPeripheralHardware
    {
        UsbSpeed Speed { get; }
    }
}
