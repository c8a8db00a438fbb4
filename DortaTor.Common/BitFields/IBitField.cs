/*
 * A data field whose value is a BitVector, with a fixed reported length.
 */
#region Using Directives


using DortaTor.Common.DataFields;

#endregion

namespace DortaTor.Common.BitFields
{
    public interface IBitField : IDataField<BitVector>
    {
        #region Interface Properties

        int Length { get; }

        #endregion
    }
}
