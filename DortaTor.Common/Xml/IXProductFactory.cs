/*
 * Creates a product of type TProduct from an XML element.
 */
#region Using Directives

using System.Xml.Linq;

#endregion

namespace DortaTor.Common.Xml
{
    public interface IXProductFactory<TProduct>
    {
        #region Interface Methods

        TProduct CreateProduct(XElement element);

        #endregion
    }
}
