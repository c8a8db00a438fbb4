/*
 * Drives the five 8-bit I/O ports of an evaluation board as GPIO ports. The constructor declares
 * ports A to E at addresses 0x00 to 0x04. It then brings each port's hardware direction in line
 * with its declared direction and builds pin mappers from the board description's PinMappers
 * element. Read, Write, GetDirection and SetDirection each move a single byte between a port and
 * the native library, using the port address as the FX2IOPort value.
 */
using DortaTor.Common;
using DortaTor.Dds.Hardware.Imports;
using DortaTor.Hardware.Ports;
using DortaTor.Hardware.Protocols.Gpio;

using System.Linq;
using System.Xml.Linq;

namespace DortaTor.Dds.Hardware
{
   internal class DdsEvalGpioHandler : GpioHandler
   {
      #region Constructors ____________________________________________________
      internal DdsEvalGpioHandler( DdsEvalBoard evalBoard )
      {
         _evalBoard = evalBoard;

         // The address argument is what the four I/O methods cast to FX2IOPort. So 0x00 here
         // selects PortA, and 0x04 on Port E selects PortE.
         PortList.Add(new CompositePort("A", "Port A", 8, 0x00, BitVector.ONE<<1, new BitVector(8, 0x7f)));

         PortList.Add(new CompositePort("B", "Port B", 8, 0x01, BitVector.ZERO, new BitVector(8, 0xff)));
         PortList.Add(new CompositePort("C", "Port C", 8, 0x02, BitVector.ZERO, BitVector.ZERO));
         PortList.Add(new CompositePort("D", "Port D", 8, 0x03, BitVector.ONE<<2, new BitVector(8, 0xff)));
         PortList.Add(new CompositePort("E", "Port E", 8, 0x04, new BitVector(8, 0x7f), new BitVector(8, 0x7f)));

         foreach (IPort port in PortList)
         {
            BitVector direction = GetDirection(port);
            Read(port);

            // Only a port whose hardware direction differs from its declared Direction is changed.
            // The direction is written before the data, and both are read back afterwards.
            if( direction != port.Direction )
            {
               SetDirection(port);
               Write(port);
               GetDirection(port);
               Read(port);
            }
         }

         // Mapper elements are matched only in this XML namespace, so XGpioMapper elements without
         // it are ignored.
         XNamespace ns = "DortaTor/Hardware/Protocols/Gpio/XGpioMapper.xsd";
         PinMapperList.AddRange(_evalBoard.HardwareInfo.PinMappersElement.Elements(ns + "XGpioMapper")
            .Select(e => new XGpioMapper(e, Ports)));
      }
      #endregion ______________________________________________________________

      #region IPortCollection Members _________________________________________
      public override BitVector Read(IPort port)
      {
         // GetPortValue returns 0 when the native call fails, so a failed read looks the same as
         // all eight pins low.
         return new BitVector(new byte[] { RaldarenDdsEval.GetPortValue(_evalBoard.Handle, (RaldarenDdsEval.FX2IOPort)port.Address) });
      }

      public override void Write(IPort port)
      {
         RaldarenDdsEval.SetPortValue(_evalBoard.Handle, (RaldarenDdsEval.FX2IOPort)port.Address, (byte)port.Data);
      }

      public override BitVector GetDirection(IPort port)
      {
         // A failed configuration read also yields 0. The constructor's comparison therefore sees
         // a direction of all zeros.
         return new BitVector(new byte[] { RaldarenDdsEval.GetPortConfig(_evalBoard.Handle, (RaldarenDdsEval.FX2IOPort)port.Address) });
      }

      public override void SetDirection(IPort port)
      {
         RaldarenDdsEval.SetPortConfig(_evalBoard.Handle, (RaldarenDdsEval.FX2IOPort)port.Address, (byte)port.Direction);
      }
      #endregion IPortCollection Members ______________________________________

      #region Private Data Members ____________________________________________
      private DdsEvalBoard _evalBoard;
      #endregion ______________________________________________________________
   }
}
