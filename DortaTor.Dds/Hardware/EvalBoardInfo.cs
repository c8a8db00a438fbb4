/*
 * Describes one kind of evaluation board, built from an EvalBoardInfo element of the family XML.
 * The base UsbHardwareInfo takes the element, and the family reads VendorID and ProductID from the
 * result for device search and matching.
 */
using System.Xml.Linq;

using DortaTor.Common;
using DortaTor.Hardware.Peripheral.Usb;

namespace DortaTor.Dds.Hardware
{
   public partial class DdsEvalBoard : IUsbHardware
   {
      #region Nested Types ____________________________________________________
      public class EvalBoardInfo : UsbHardwareInfo
      {
         #region Constructors _________________________________________________
         public EvalBoardInfo(DdsEvalFamily family, XElement element)
            : base(family, element)
         {
            // Element returns null when PinMappers is absent. The GPIO handler reads its mapper
            // elements from this value, so a board used for GPIO needs that child element.
            _pinMappersElement = element.Element("PinMappers");
         }
         #endregion __________________________________________________________

         #region Public Properties ____________________________________________
         public XElement PinMappersElement
         {
            get { return _pinMappersElement; }
         }
         #endregion __________________________________________________________

         #region FX2 Support Data Members _____________________________________
         private XElement _pinMappersElement;
         #endregion __________________________________________________________

         #region IHardwareInfo Overrides ______________________________________
         public override IExternalResource GetExternalResource(System.Type resourceType)
         {
            // No external resource is offered for any requested type.
            return null;
         }
         #endregion IHardwareInfo Overrides ___________________________________
      }
      #endregion ______________________________________________________________
   }
}
