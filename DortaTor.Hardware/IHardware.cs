using DortaTor.Hardware.Protocols;

namespace DortaTor.Hardware
{
    /// <summary>
    /// Provides an interface for software logic to interact with hardware.
    /// </summary>
    public interface IHardware
    {
        /// <summary>
        /// Gets the hardware's information.
        /// </summary>
        IHardwareInfo HardwareInfo { get; }
    }
}
