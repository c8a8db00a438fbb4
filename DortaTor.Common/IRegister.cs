/*
 * An addressed register whose contents are read and written as a BitVector.
 */
#region Using Directives


#endregion

namespace DortaTor.Common
{
    public interface IRegister
    {
        #region Interface Properties

        int Address { get; }

        BitVector Data { get; set; }

        #endregion
    }
}
