/*
 * Represents one DDS evaluation board on USB, identified by the integer handle the native library
 * assigned to it. Building a board talks to the hardware at once. It reads the instance string,
 * queries the firmware version and runs firmware initialisation. Only then does it create the
 * handler factory. That factory passes the board itself to every SPI and GPIO handler it builds,
 * and those handlers reach the native library through Handle.
 */
using DortaTor.Common;
using DortaTor.Dds.Hardware.Imports;
using DortaTor.Hardware;
using DortaTor.Hardware.Peripheral.Usb;
using DortaTor.Hardware.Protocols;

namespace DortaTor.Dds.Hardware
{
   public partial class DdsEvalBoard : IUsbHardware
   {
      #region Constructors ____________________________________________________
      public DdsEvalBoard( int handle, EvalBoardInfo hardwareInfo )
      {
         _handle = handle;
         _hardwareInfo = hardwareInfo;

         // Read once here. Instance returns this cached value and never asks the native library
         // again. An empty string means the native call reported a nonzero status.
         _instance = RaldarenDdsEval.GetHardwareInstance( _handle );

         RaldarenDdsEval.GetFirmwareVersion( _handle );

         RaldarenDdsEval.InitFirmware( _handle );

         // Created last, so any handler built from the factory works with a board whose firmware
         // is already initialised.
         _handlerFactory = new DdsEvalHandlerFactory( this );
      }
      #endregion ______________________________________________________________

      #region Public Properties _______________________________________________
      public int Handle
      {
         get { return _handle; }
      }

      public EvalBoardInfo HardwareInfo
      {
         get { return _hardwareInfo; }
      }

      #region IUsbHardware protocol
      public UsbSpeed Speed
      {
         // Fixed value; nothing is queried from the device.
         get { return UsbSpeed.HiSpeed; }
      }
      #endregion IUsbHardware protocol

      #region IPeripheralHardware protocol
      public bool IsConnected
      {
         get
         {
            // The native library is asked on every read, so the result can change after the board
            // is unplugged.
            return RaldarenDdsEval.IsConnected( _handle );
         }
      }

      public string Instance
      {
         get { return _instance; }
      }

      public DortaTor.Hardware.Protocols.IProtocolHandlerFactory HandlerFactory
      {
         get { return _handlerFactory; }
      }
      #endregion IPeripheralHardware protocol

      #region IHardware protocol
      IHardwareInfo IHardware.HardwareInfo
      {
         get { return _hardwareInfo; }
      }
      #endregion IHardware protocol
      #endregion ______________________________________________________________

      #region Private Members __________________________________________________
      private int _handle;
      private string _instance;
      private EvalBoardInfo _hardwareInfo;

      private DdsEvalHandlerFactory _handlerFactory;
      #endregion ______________________________________________________________
   }
}
