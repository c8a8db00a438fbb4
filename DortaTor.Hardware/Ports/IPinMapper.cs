/*
 * Contract for mapping input pin groups onto hardware, given its hardware information.
 */
using System.Collections.Generic;

namespace DortaTor.Hardware.Ports
{
    public interface IPinMapper
    {
        IEnumerable<PinGroup> MapPins(IHardwareInfo hardwareInfo, IEnumerable<PinGroup> pinGroups);
    }
}
