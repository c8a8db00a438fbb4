/*
 * Contract for a named value holder with a default: it can be reset to that default, and it raises
 * events when its value changes or is asserted.
 */
#region Using Directives

using System;

#endregion

namespace DortaTor.Common.DataFields
{
    public interface IDataField<TData> : IDisplayInfo
    {
        #region Events

        event EventHandler DataAsserted;

        event EventHandler DataChanged;

        #endregion

        #region Interface Properties

        TData Data { get; set; }

        TData DefaultData { get; }

        #endregion

        #region Action Methods

        void Assert();

        void Reset();

        #endregion
    }
}
