using DortaTor.Common;

namespace DortaTor.Hardware
{
    /// <summary>
    /// Represents information about a family of hardware.
    /// </summary>
    public interface IHardwareFamilyInfo : IDisplayInfo, IExternalResourceProvider
    {
        /// <summary>
        /// Gets the ID of the <see cref="IHardware"/> family.
        /// </summary>
        string FamilyID { get; }
    }
}
