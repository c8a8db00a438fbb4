/*
 * Reads a register as a bit vector; writes take the value from the register object.
 */
using DortaTor.Common;

namespace DortaTor.Hardware.Registers
{
    public interface IRegisterController
    {
        BitVector Read( IRegister register );
        void Write( IRegister register );
    }
}
