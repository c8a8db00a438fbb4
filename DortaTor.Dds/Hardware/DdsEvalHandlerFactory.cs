/*
 * Maps a requested handler type to a handler for one evaluation board. HscSpiHandler yields a
 * DdsEvalSpiHandler and GpioHandler yields a DdsEvalGpioHandler, both bound to the same board.
 */
using DortaTor.Hardware.Protocols;
using DortaTor.Hardware.Protocols.Gpio;
using DortaTor.Hardware.Protocols.Spi;

using System;

namespace DortaTor.Dds.Hardware
{
   internal class DdsEvalHandlerFactory : IProtocolHandlerFactory
   {
      internal DdsEvalHandlerFactory( DdsEvalBoard evalBoard )
      {
         _evalBoard = evalBoard;
      }

      public IProtocolHandler CreateProtocolHandler( Type handlerType )
      {
         // Equals compares exact types, so a request for a subclass of either handler type, or for
         // any other type, returns null.
         if( handlerType.Equals( typeof( HscSpiHandler ) ) )
         {
            return new DdsEvalSpiHandler( _evalBoard );
         }

         if( handlerType.Equals( typeof( GpioHandler ) ) )
         {
            // Every request builds a new handler, and the GPIO constructor reads, and may rewrite,
            // port directions on the board.
            return new DdsEvalGpioHandler( _evalBoard );
         }

         return null;
      }

      private DdsEvalBoard _evalBoard;
   }
}
