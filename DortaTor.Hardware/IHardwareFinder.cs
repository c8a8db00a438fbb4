using System.Collections.Generic;
using System.Linq;

namespace DortaTor.Hardware
{
    /// <summary>
    /// Defines a interface to hardware families that expose methods and
    /// properties that enable the calling object to find hardware that are
    /// connected to the system.
    /// </summary>
    /// <remarks>This interface is intended to be implemented by types that
    /// derive from the <see cref="IHardwareFamily"/> interface to facility the
    /// calling object in having the 
    /// <see cref="IHardwareFinder.RefreshHardware"/> method automatically
    /// invoked.</remarks>
    public interface IHardwareFinder
    {
        /// <summary>
        /// Gets the collection of hardware that are currently connected
        /// to the system.
        /// </summary>
        IEnumerable<IHardware> ConnectedHardware { get; }

        /// <summary>
        /// Refreshes the collection of hardware that are currently connected
        /// to the system.
        /// </summary>
        void RefreshHardware();
    }
}
