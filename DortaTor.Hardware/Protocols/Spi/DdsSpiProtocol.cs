/*
 * Turns register reads and writes into SPI byte streams with a fixed 8-bit instruction: a read
 * flag in the top bit and the address in the low bits, followed by the data on writes. When the
 * settings ask for LSB first, the instruction and the data are each bit-reversed. An HscSpiHandler
 * from a factory carries out the transfer. It receives connection type and chip select from the
 * settings on attach and on every settings change. Without a handler, writes do nothing and reads
 * return a vector built from 0.
 */
using System;
using System.Linq;
using System.ComponentModel;

using DortaTor.Common;
using DortaTor.Hardware.Registers;

namespace DortaTor.Hardware.Protocols.Spi {
  /// <summary>
  ///	Represents a SPI protocol type used by DDS families.
  ///	This protocol's instruction length is fixed to 8 bits.
  /// </summary>
  public class DdsSpiProtocol : IRegisterProtocol {


    private DdsSpiSettings _settings;

    private HscSpiHandler _handler;


    public DdsSpiProtocol()
      : this(new DdsSpiSettings()) {
    }

    public DdsSpiProtocol(DdsSpiSettings settings) {
      _settings = settings;
      _settings.PropertyChanged += _settings_PropertyChanged;
    }

    ///<summary>
    ///	Writes data to the device.
    ///</summary>
    public void Write(int address, BitVector dataVector) {

      // With LsbFirst, the instruction and the data are reversed separately before being joined,
      // not as one buffer.
      BitVector buffer = (_BuildInstruction(false, address) +
        _FormatVector(dataVector));

      if (_handler != null) {
        _handler.Write(buffer.ToBytes());
      }

    }

    ///<summary>
    ///	Reads data from the device.
    ///</summary>
    public BitVector Read(int address, int readLength) {
      BitVector vBuffer = _BuildInstruction(true, address);
      if (_handler != null) {
        // readLength is passed through unchanged; the register controller computes it in bytes.
        byte[] buffer = _handler.Read(vBuffer.ToBytes(), readLength);
        return (_BuildData(buffer));
      }
      return (0);
    }

    private BitVector _BuildInstruction(bool isRead, int address) {
      int instLength = _settings.InstructionLength;
      BitVector instruction = new BitVector(instLength);
      // Bit 7 holds the read flag and bits 5 to 0 hold the address, so bit 6 stays clear. Example:
      // reading address 0x05 gives 1000 0101, which is 0x85 before any reversal.
      BitVector.Section msbSection = BitVector.CreateSection(instLength - 1);
      BitVector.Section addrSection = BitVector.CreateSection(instLength - 3, 0);
      instruction[msbSection] = isRead;
      instruction[addrSection] = address;
      return (_FormatVector(instruction));
    }

    private BitVector _BuildData(byte[] data) {
      return (_FormatVector(new BitVector(data)));
    }

    private BitVector _FormatVector(BitVector vector) {
      if (_settings.LsbFirst) {
        return (vector.Reverse());
      }
      else {
        return (vector);
      }
    }

    private void _settings_PropertyChanged(object sender,
      PropertyChangedEventArgs e) {

      // Any settings property change pushes both connection and chip select again, not just the
      // property that changed.
      _InitializeHandler();

    }

    private void _InitializeHandler() {
      if (_handler != null) {
        // The handler's Connection setter throws ArgumentException for unsupported types, so this
        // can throw during attach or from a settings change.
        _handler.Connection = _settings.Connection;
        _handler.ChipSelect = _settings.ChipSelect;
      }
    }

    public IProtocolHandler Handler {
      get {
        return _handler;
      }
    }

    public ProtocolSettings Settings {
      get {
        return _settings;
      }
    }

    public IProtocolHandler AttachHandler(IProtocolHandlerFactory handlerFactory) {
      // A factory result that is not an HscSpiHandler leaves _handler null, which turns reads and
      // writes into no-ops.
      _handler = (handlerFactory.CreateProtocolHandler(typeof(HscSpiHandler))
        as HscSpiHandler);

      if (_handler != null) {
        _InitializeHandler();
      }

      return (_handler);
    }

    public void RemoveHandler() {
      // The settings subscription stays in place; later changes stop reaching the removed handler
      // only because _InitializeHandler checks for null.
      _handler = null;
    }

    #region IProtocol Members

    public string Name {
      get { return ("SPI"); }
    }

    public string Description {
      get { return ("");}
    }

    #endregion

    #region IRegisterControllerFactory Members

    public IRegisterController CreateRegisterController() {
      return (new _RegisterController(this));
    }

    #endregion

    private class _RegisterController : IRegisterController {

      private const int _BYTE_LENGTH = 8;


      private DdsSpiProtocol _protocol;


      public _RegisterController(DdsSpiProtocol protocol) {
        _protocol = protocol;
      }

      public void Write(IRegister register) {
        _protocol.Write(register.Address, register.Data);
      }

      public BitVector Read(IRegister register) {
        // The read length is the register width in whole bytes: a 16-bit register reads 2 bytes,
        // and a 12-bit one reads 1, because the division rounds down.
        return (_protocol.Read(register.Address, (register.Data.Length /
          _BYTE_LENGTH)));
      }

    }

  }

}
