/*
 * Wraps the native DDS evaluation library in managed calls. The wrappers size and own the buffers
 * passed across, map port identifiers to integers and turn native status codes into plain results.
 * Handles are obtained in two steps: a call returns a count, and a second call fills an array of
 * that size. Failed status codes become defaults: an empty instance string, a zero port byte, or
 * false for connection.
 */
using System;
using System.Runtime.InteropServices;

namespace DortaTor.Dds.Hardware.Imports
{
   public static partial class RaldarenDdsEval
   {
      #region Public Methods __________________________________________________
      public static int[] FindHardware(int[] vids, int[] pids)
      {
         // Only pids.Length is passed, so vids must hold at least as many entries. Neither array
         // may be empty, because the native side receives the address of element zero.
         int returnCount = _FindHardware(ref vids[0], ref pids[0], pids.Length);

         if (returnCount > 0)
         {
            int[] handles = new int[returnCount];

            // Fills an array sized from the count that the search just returned.
            _GetHardwareHandles(ref handles[0]);

            return handles;
         }

         return new int[0];
      }

      public static int[] GetHardwareHandles()
      {
         int count = _GetHardwareCount();

         if (count > 0)
         {
            int[] handles = new int[count];
            _GetHardwareHandles(ref handles[0]);
            return handles;
         }

         return new int[0];
      }

      public static string GetHardwareInstance( int handle )
      {
         // allocate enough for the string and null terminator
         IntPtr ptr = Marshal.AllocHGlobal( 256 );

         int ret = _GetHardwareInstance( handle, ptr );
         // PtrToStringAnsi copies the text into a managed string, so instance stays valid after
         // the buffer is freed.
         string instance = Marshal.PtrToStringAnsi( ptr );

         // clean up the memory when appropriate
         Marshal.FreeHGlobal(ptr);

         // Any nonzero status from the native call gives an empty string.
         return ret == 0 ? instance : "";
      }

      public static string GetFirmwareVersion( int handle )
      {
         IntPtr ptr = Marshal.AllocHGlobal(256);

         // The status of this call is not checked, and the buffer is read whatever it returns.
         _GetFirmwareVersion( handle, ptr );
         string version = Marshal.PtrToStringAnsi( ptr );

         // clean up the memory when appropriate
         Marshal.FreeHGlobal( ptr );

         return version;
      }

      public static bool IsConnected(int handle)
      {
         // Only a status of exactly 1 counts as connected. Zero, negative or any other value gives
         // false.
         if (_IsConnected(handle) == 1)
         {
            return true;
         }

         return false;
      }

      public static byte[] SpiRead(int handle, byte[] writeData, int readLength, bool fourWire)
      {
         // readLength must be at least 1, since readData[0] is passed by reference and the native
         // call fills the array in place.
         byte[] readData = new byte[readLength];

         _SpiRead(handle, ref writeData[0], writeData.Length, ref readData[0], readLength, fourWire ? 1 : 0);

         return readData;
      }

      public static void SpiWrite(int handle, byte[] writeData, bool fourWire )
      {
         _SpiWrite( handle, ref writeData[0], writeData.Length, fourWire ? 1 : 0);
      }

      public static byte GetPortConfig(int handle, FX2IOPort port)
      {
         byte config = 0;

         // A nonzero status returns 0 in place of whatever the native side left in config.
         return (_GetPortConfig(handle, (int)port, ref config) == 0) ? config : (byte)0;
      }

      public static void SetPortConfig(int handle, FX2IOPort port, byte config)
      {
         _SetPortConfig(handle, (int)port, config);
      }

      public static byte GetPortValue(int handle, FX2IOPort port)
      {
         byte data = 0;

         return (_GetPortValue(handle, (int)port, ref data) == 0) ? data : (byte)0;
      }

      public static void SetPortValue(int handle, FX2IOPort port, byte value)
      {
         _SetPortValue(handle, (int)port, value);
      }
      #endregion ______________________________________________________________

      #region Enums ___________________________________________________________
      /// <summary>
      /// Values run from 0 for PortA to 4 for PortE, matching the port addresses the GPIO handler
      /// declares.
      /// </summary>
      public enum FX2IOPort
      {
         PortA = 0x00,
         PortB,
         PortC,
         PortD,
         PortE
      }
      #endregion ______________________________________________________________
   }
}
