/*
 * A data field that wraps another field, exposed as InnerField, and can enumerate data fields.
 */
#region Using Directives

using System.Collections.Generic;

#endregion

namespace DortaTor.Common.DataFields
{
    public interface IDataFieldDecorator<TData> : IDataField<TData>, IEnumerable<IDataField<TData>>
    {
        #region Interface Properties

        IDataField<TData> InnerField { get; }

        #endregion
    }
}
