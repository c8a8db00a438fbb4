/*
 * Defines the DDS product family. Its constructor loads the embedded DdsProductFamily.xml resource
 * and adds one DdsProductInfo for each DdsProductInfo element under HardwareInfoList.
 * CreateProduct turns one of those descriptions into a DdsProduct.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;

using DortaTor.Hardware.Ports;
using DortaTor.Hardware.Products;

namespace DortaTor.Dds.Products
{
   public class DdsProductFamily : ProductFamily
   {
      #region Constructors ____________________________________________________
      public DdsProductFamily()
         : base( new ProductFamilyInfo( "DDS", "Direct Digital Synthesis", "", null ) )
      {
         // The resource name is resolved within the namespace of DdsProductFamily, so the XML must
         // be embedded under that namespace.
         Assembly assembly = Assembly.GetAssembly( typeof( DdsProductFamily ) );
         using Stream stream = assembly.GetManifestResourceStream( typeof( DdsProductFamily ), "DdsProductFamily.xml" );
         using XmlReader reader = XmlReader.Create( stream );

         XElement productFamilyElement = XElement.Load( reader );

         if( productFamilyElement != null )
         {
            XElement hardwareInfoList = productFamilyElement.Element( "HardwareInfoList" );

            // Each description receives this family as its owner, and elements with any other name
            // under HardwareInfoList are skipped.
            ProductInfoList.AddRange( hardwareInfoList.Elements( "DdsProductInfo" )
               .Select( e => new DdsProductInfo( this, e ) ) );
         }
      }
      #endregion ______________________________________________________________

      #region Public Methods __________________________________________________
      public override Product CreateProduct( ProductInfo productInfo )
      {
         // Expects a DdsProductInfo. The as cast turns any other ProductInfo into null before
         // DdsProduct receives it.
         return new DdsProduct( productInfo as DdsProductInfo );
      }
      #endregion ______________________________________________________________
   }
}
