using DortaTor.Common;
using DortaTor.Hardware.Protocols;

namespace DortaTor.Hardware.Registers
{
    /// <summary>
    /// A protocol that reads and writes device registers and can create a controller for them.
    /// </summary>
    public interface IRegisterProtocol : IProtocol, IDisplayInfo, IRegisterControllerFactory
    {
    }
}
