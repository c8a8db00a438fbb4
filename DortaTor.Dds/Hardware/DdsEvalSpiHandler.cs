/*
 * Sends SPI reads and writes for one evaluation board to the native library. Each call passes the
 * board handle and a flag that is set when Connection is four-wire.
 */
using DortaTor.Dds.Hardware.Imports;
using DortaTor.Hardware.Protocols.Spi;

namespace DortaTor.Dds.Hardware
{
   internal class DdsEvalSpiHandler : HscSpiHandler
   {
      internal DdsEvalSpiHandler( DdsEvalBoard evalBoard )
      {
         _evalBoard = evalBoard;
      }

      public override byte[] Read(byte[] writeData, int readLength )
      {
         // writeData must not be empty and readLength must be at least 1, because the first
         // element of each buffer is passed by reference.
         return RaldarenDdsEval.SpiRead( _evalBoard.Handle, writeData, readLength, (Connection == SpiConnection.FourWire) );
      }

      public override void Write( byte[] writeData )
      {
         RaldarenDdsEval.SpiWrite( _evalBoard.Handle, writeData, (Connection == SpiConnection.FourWire) );
      }

      private DdsEvalBoard _evalBoard;
   }
}
