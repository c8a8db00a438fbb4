/*
 * A handler exposes only an untyped identifier for the target it serves.
 */
using DortaTor.Common;
using DortaTor.Hardware.Protocols;

namespace DortaTor.Hardware.Protocols
{
    public interface IProtocolHandler
    {
        object TargetIdentifier { get; }
    }
}
