/*
 * A protocol that lists its ports and can create a controller to access them.
 */
using System.Collections.Generic;

using DortaTor.Common;
using DortaTor.Hardware.Protocols;

namespace DortaTor.Hardware.Ports
{
    public interface IPortProtocol : IProtocol, IDisplayInfo, IPortControllerFactory
    {
        IEnumerable< IPort > Ports { get; }
    }
}
