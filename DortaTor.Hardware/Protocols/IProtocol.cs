/*
 * A protocol with settings and a current handler, which is attached through a factory and later
 * removed.
 */
using DortaTor.Common;

namespace DortaTor.Hardware.Protocols
{
    public interface IProtocol : IDisplayInfo
    {
        ProtocolSettings Settings { get; }

        IProtocolHandler Handler { get; }

        IProtocolHandler AttachHandler( IProtocolHandlerFactory handlerFactory );

        void RemoveHandler();
    }
}
