/*
 * Declares the raw entry points of the native DDS evaluation DLL. Most are private and are reached
 * only through the wrappers in the other part of RaldarenDdsEval, which add buffer handling and
 * status checks. GetVendorID, GetProductID and InitFirmware are public and are called directly,
 * and their int results pass through unchanged.
 */
using System;
using System.Runtime.InteropServices;

namespace DortaTor.Dds.Hardware.Imports
{
   public static partial class RaldarenDdsEval
   {
      #region Constants _______________________________________________________
      /// <summary>
      /// The library is loaded at the first call into any import, not when the class loads.
      /// </summary>
      private const string _DLL_NAME = "adiddseval.dll";
      #endregion ______________________________________________________________

      #region DLL Imports _____________________________________________________
      /// <summary>
      /// SetLastError is false on every import, so Marshal.GetLastWin32Error says nothing about
      /// these calls and failures show only in the returned int. The ref int parameters receive the
      /// address of element zero of a caller's array.
      /// </summary>
      [DllImport(_DLL_NAME, EntryPoint="FindHardware", SetLastError=false)]
      private static extern int _FindHardware(ref int vids, ref int pids, int length);

      [DllImport(_DLL_NAME, EntryPoint="GetHardwareCount", SetLastError=false)]
      private static extern int _GetHardwareCount();

      [DllImport(_DLL_NAME, EntryPoint="GetHardwareHandles", SetLastError=false)]
      private static extern void _GetHardwareHandles(ref int handles);

      /// <summary>
      /// The IntPtr must point to a buffer the caller owns. The wrapper allocates 256 bytes and
      /// frees them after copying the string out.
      /// </summary>
      [DllImport(_DLL_NAME, EntryPoint="GetHardwareInstance", SetLastError=false)]
      private static extern int _GetHardwareInstance(int handle, IntPtr instance);

      [DllImport(_DLL_NAME, EntryPoint="GetVendorID", SetLastError=false)]
      public static extern int GetVendorID(int handle);

      [DllImport(_DLL_NAME, EntryPoint="GetProductID", SetLastError=false)]
      public static extern int GetProductID(int handle);

      [DllImport(_DLL_NAME, EntryPoint="GetFirmwareVersion", SetLastError=false)]
      private static extern int _GetFirmwareVersion(int handle, IntPtr version);

      [DllImport(_DLL_NAME, EntryPoint="IsConnected", SetLastError=false)]
      private static extern int _IsConnected(int handle);

      /// <summary>
      /// Called by each DdsEvalBoard constructor, which does not use the return value.
      /// </summary>
      [DllImport(_DLL_NAME, EntryPoint="InitFirmware", SetLastError=false)]
      public static extern int InitFirmware(int handle);

      /// <summary>
      /// fourWire is passed as the int 1 or 0 rather than a bool.
      /// </summary>
      [DllImport(_DLL_NAME, EntryPoint="SpiRead", SetLastError=false)]
      private static extern int _SpiRead(int handle, ref byte writeData, int writeLength, ref byte readData, int readLength, int fourWire);

      [DllImport(_DLL_NAME, EntryPoint="SpiWrite", SetLastError=false)]
      private static extern int _SpiWrite(int handle, ref byte writeData, int writeLength, int fourWire);

      [DllImport(_DLL_NAME, EntryPoint="GetPortConfig", SetLastError=false)]
      private static extern int _GetPortConfig(int handle, int port, ref byte config);

      [DllImport(_DLL_NAME, EntryPoint="SetPortConfig", SetLastError=false)]
      private static extern int _SetPortConfig(int handle, int port, byte config);

      [DllImport(_DLL_NAME, EntryPoint="GetPortValue", SetLastError=false)]
      private static extern int _GetPortValue(int handle, int port, ref byte value);

      [DllImport(_DLL_NAME, EntryPoint="SetPortValue", SetLastError=false)]
      private static extern int _SetPortValue(int handle, int port, byte value);
      #endregion ______________________________________________________________
   }
}
