/*
 * Builds a DDS product that offers an SPI protocol and a GPIO protocol. The GPIO protocol's
 * default pin groups are loaded from the XPinGroupLoader element of the product description.
 */
using DortaTor.Hardware.Ports;
using DortaTor.Hardware.Products;
using DortaTor.Hardware.Protocols.Gpio;

namespace DortaTor.Dds.Products
{
   public class DdsProduct : Product
   {
      #region Constructors ____________________________________________________
      public DdsProduct( DdsProductInfo productInfo )
         :base( productInfo )
      {
         // create default pin selectables
         XPinGroupLoader defaultPinGroupLoader = new XPinGroupLoader( productInfo.PinLoaderElement );

         //protocols
         ProtocolList.Add( new DortaTor.Hardware.Protocols.Spi.DdsSpiProtocol() );
         // The SPI protocol is added first and GPIO second, which fixes their order in
         // ProtocolList.
         ProtocolList.Add( new GpioProtocol( productInfo, defaultPinGroupLoader.PinGroups ) );         
      }
      #endregion ______________________________________________________________
   }
}
