/*
 * A port combines pin, bit, bit-vector data and display contracts with a numeric address.
 */
using DortaTor.Common;
using DortaTor.Common.BitFields;
using DortaTor.Common.DataFields;

namespace DortaTor.Hardware.Ports
{
    public interface IPort :
        IPinField,
        IBitField,
        IDataField< BitVector >,
        IDisplayInfo
    {
        int Address { get; }

        /// <summary>
        /// Returns the pin at the given index as its own pin field.
        /// </summary>
        IPinField GetPin( int index );
    }
}
