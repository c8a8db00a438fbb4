/*
 * A collection of registers that also carries display information.
 */
using System.Collections.Generic;

using DortaTor.Common;

namespace DortaTor.Hardware.Registers
{
    public interface IRegisterMap : IDisplayInfo
    {
        IEnumerable< IRegister > Registers { get; }
    }
}
