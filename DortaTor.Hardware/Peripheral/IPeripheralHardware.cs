/*
 * Extends hardware with connection state, an instance string and a protocol handler factory.
 */
using DortaTor.Hardware.Protocols;

namespace DortaTor.Hardware.Peripheral
{
    public interface IPeripheralHardware : IHardware
    {
        bool IsConnected { get; }
        string Instance { get; }
        IProtocolHandlerFactory HandlerFactory { get; }
    }

}
