/*
 * Reads and writes a port's value and pin directions, each as a bit vector.
 */
using DortaTor.Common;

namespace DortaTor.Hardware.Ports
{
    public interface IPortController
    {
        BitVector Read( IPort port );
        /// <summary>
        /// No value argument is passed, so the value to write comes from the port object.
        /// </summary>
        void Write( IPort port );

        BitVector GetDirection( IPort port );
        void SetDirection( IPort port );
    }
}
