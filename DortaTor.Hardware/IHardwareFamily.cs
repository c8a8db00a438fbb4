using System.Collections.Generic;

namespace DortaTor.Hardware
{
    /// <summary>
    /// Represents a family of similar hardware.
    /// </summary>
    public interface IHardwareFamily
    {
        /// <summary>
        /// Gets the information about the family of hardware.
        /// </summary>
        IHardwareFamilyInfo FamilyInfo { get; }

        /// <summary>
        /// Describes every hardware of the family, connected or not.
        /// </summary>
        IEnumerable<IHardwareInfo> AllHardwareInfo { get; }
    }
}
