/*
 * Creates a protocol handler for a handler type passed as a runtime Type.
 */
using System;

using DortaTor.Common;
using DortaTor.Hardware.Protocols;

namespace DortaTor.Hardware.Protocols
{
    public interface IProtocolHandlerFactory
    {
        IProtocolHandler CreateProtocolHandler( Type handlerType );
    }
}
