/*
 * Describes one hardware item by ID, linked to its owning family.
 */
using DortaTor.Common;

namespace DortaTor.Hardware
{
    public interface IHardwareInfo : IDisplayInfo, IExternalResourceProvider
    {
        IHardwareFamily Family { get; }
        string HardwareID { get; }
    }

}
