/*
 * Holds one DDS product description read from the family XML, and keeps its namespaced
 * XPinGroupLoader child for building the product's default pin groups.
 */
using System.Xml.Linq;

using DortaTor.Hardware.Products;

namespace DortaTor.Dds.Products
{
   public class DdsProductInfo : ProductInfo
   {
      #region Constructors ____________________________________________________
      public DdsProductInfo( DdsProductFamily family, XElement element )
         : base( family, element )
      {
         // The loader element is matched only in this namespace. A child with the same local name
         // but no namespace is not found, and PinLoaderElement is then null.
         XNamespace ns = "DortaTor/Hardware/Ports/XPinGroupLoader.xsd";
         _pinLoaderElement = element.Element( ns + "XPinGroupLoader" );
      }
      #endregion ______________________________________________________________

      #region Public Properties _______________________________________________
      public XElement PinLoaderElement
      {
         get { return _pinLoaderElement; }
      }
      #endregion ______________________________________________________________

      #region Private Data Members ____________________________________________
      private XElement _pinLoaderElement;
      #endregion ______________________________________________________________
   }
}
