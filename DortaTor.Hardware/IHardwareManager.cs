using System.Collections.Generic;

namespace DortaTor.Hardware
{
    /// <summary>
    /// Provides an interface that provides access to the families of hardware that 
    /// that the manager manages.
    /// </summary>
    public interface IHardwareManager
    {
        /// <summary>
        /// Gets an enumerable collection of resources that represent this object's collection
        /// of families. The resources must provide information about the family.
        /// </summary>
        IEnumerable<IHardwareFamily> Families { get; }
    }
}
