/*
 * Turns single-byte register reads and writes into SPI frames for HSC devices. Each frame starts
 * with an 8- or 16-bit instruction holding a read flag, a byte-count field and the address,
 * followed on writes by one data byte. When LsbFirst is set, the instruction and the data are each
 * bit-reversed. An HscSpiHandler from a factory does the transfer and gets the settings'
 * connection type and chip select on attach and on each settings change. Without a handler, writes
 * are dropped and reads return 0.
 */
using System;
using System.Linq;
using System.ComponentModel;

using DortaTor.Common;
using DortaTor.Hardware.Registers;

namespace DortaTor.Hardware.Protocols.Spi {
  /// <summary>
  /// Represents a SPI protocol type used by HSC families.
  /// </summary>
  public class HscSpiProtocol : IRegisterProtocol {


    private HscSpiSettings _settings;

    private HscSpiHandler _handler;


    public HscSpiProtocol()
      : this(new HscSpiSettings()) {
    }

    public HscSpiProtocol(HscSpiSettings settings) {
      _settings = settings;
      _settings.PropertyChanged += _settings_PropertyChanged;
    }

    #region Public Properties

    public HscSpiSettings Settings {
      get {
        return (_settings);
      }
    }

    #endregion Public Properties

    #region Public Methods

    ///<summary>
    /// Writes data to the device for 1 bytes only.        
    ///</summary>
    public void Write(int address, byte data) {

      // A data length of 1 makes the byte-count field 0.
      BitVector bvInst = _BuildInstruction(false, address, 1);
      BitVector bvData = _BuildData(data);

      // The instruction and data are joined into one vector so that both go out in a single Write
      // call.
      BitVector vBuffer = bvInst + bvData ;

      if (_handler != null) {
        _handler.Write(vBuffer.ToBytes());
      }

    }

    ///<summary>
    /// Reads data from the device for 1 bytes only.
    ///</summary>
    public byte Read(int address) {
      BitVector vBuffer = _BuildInstruction(true, address,1);
      if (_handler != null) {
        byte[] buffer = _handler.Read(vBuffer.ToBytes(), 1);
        // The reply goes through the same bit-order formatting, and only its first byte is
        // returned.
        return (_BuildData(buffer).ToBytes()[0]);
      }
      return (0);
    }

    #endregion Public Methods

    #region Private Methods

    private BitVector _BuildInstruction(bool isRead, int address, int dataLength) {
      int instLength = _settings.InstructionLength;
      BitVector instruction = new BitVector(instLength);
      // With a 16-bit instruction, bit 15 is the read flag, bits 14 and 13 hold the byte count
      // minus one, and bits 12 to 0 hold the address; with 8 bits the address gets only bits 4 to
      // 0.
      BitVector.Section msbSection = BitVector.CreateSection(instLength - 1);
	  BitVector.Section byteCountSection = BitVector.CreateSection(instLength-2,
		  instLength-3);
      BitVector.Section addrSection = BitVector.CreateSection(instLength - 4, 0);
	  instruction[msbSection] = isRead;
	  // The byte count is stored as count minus one, capped at 3. Example: a 1-byte read of
	  // address 0x12 with 16 bits gives 1000 0000 0001 0010, which is 0x8012.
	  instruction[byteCountSection] = Math.Min((dataLength-1),3);
      instruction[addrSection] = address;
      return (_FormatVector(instruction));
    }

    private BitVector _BuildData(params byte[] data) {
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

      _InitializeHandler();

    }

    private void _InitializeHandler() {
      if (_handler != null) {
        _handler.Connection = _settings.Connection;
        // Runs after the connection assignment, so if that assignment throws for an unsupported
        // type, chip select is not updated.
        _handler.ChipSelect = _settings.ChipSelect;
      }
    }

    #endregion Private Methods

    #region IProtocol Members

    public IProtocolHandler Handler {
      get {
        return _handler;
      }
    }
    ProtocolSettings IProtocol.Settings {
      get {
        return (_settings);
      }
    }

    public IProtocolHandler AttachHandler(IProtocolHandlerFactory handlerFactory) {
      // A factory result that is not an HscSpiHandler leaves the handler null, turning reads and
      // writes into no-ops.
      _handler = (handlerFactory.CreateProtocolHandler(typeof(HscSpiHandler))
        as HscSpiHandler);

      if (_handler != null) {
        _InitializeHandler();
      }

      return (_handler);
    }

    public void RemoveHandler() {
      // The settings subscription stays; the null check in _InitializeHandler keeps later changes
      // from reaching a removed handler.
      _handler = null;
    }

    #endregion

    #region IProtocol Members

    public string Name {
      get { return ("SPI"); }
    }

    public string Description {
      get { return (""); }
    }

    #endregion

    #region IRegisterControllerFactory Members

    public IRegisterController CreateRegisterController() {
      return (new _RegisterController(this));
    }

    #endregion

    private class _RegisterController : IRegisterController {

      private const int _REG_LENGTH = 8;


      private HscSpiProtocol _protocol;


      public _RegisterController(HscSpiProtocol protocol) {
        _protocol = protocol;
      }

      public void Write(IRegister register) {
        // Every register goes through the single-byte write path, whatever its width.
        _protocol.Write(register.Address, (byte)register.Data);
      }

      public BitVector Read(IRegister register) {
        // The single byte read back is wrapped in an 8-bit vector.
        return (new BitVector(_REG_LENGTH,
          _protocol.Read(register.Address)));
      }

    }

  }

}
