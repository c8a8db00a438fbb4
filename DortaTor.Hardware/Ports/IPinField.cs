using System;
using System.Linq;

using DortaTor.Common;
using DortaTor.Common.BitFields;
using DortaTor.Common.DataFields;

namespace DortaTor.Hardware.Ports
{
    /// <summary>
    /// Provides the methods and properties required to read from and/or 
    /// write to a port using the standardized IBitField methods. 
    /// </summary>
    public interface IPinField : IBitField, IDataField<BitVector>, IDisplayInfo
    {
        /// <summary>
        /// One bit per pin, where 1 means output and 0 means input; it hides the IDataField member
        /// of the same name.
        /// </summary>
        new BitVector Direction { get; set; }

        event EventHandler DirectionChanged;
    }
}
