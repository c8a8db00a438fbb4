using System;
using System.ComponentModel;
using System.Linq;

using DortaTor.Common;
using DortaTor.Hardware.Registers;

namespace DortaTor.Hardware.Protocols.I2C {
  /// <summary>
  /// Represents an I2C protocol type used by HSC families.
  /// </summary>
  public class HscI2CProtocol : IRegisterProtocol {


    private const int _INSTRUCTION_LENGTH = 16;


    private HscI2CSettings _settings;

    private HscI2CHandler _handler;

    public HscI2CProtocol()
      : this(new HscI2CSettings()) {
    }

    public HscI2CProtocol(HscI2CSettings settings) {
      _settings = settings;
      _settings.PropertyChanged += _settings_PropertyChanged;
    }

    #region Public Properties

    /// <summary>
    /// Includes settings such as I2C address and communication speed.
    /// </summary>
    public HscI2CSettings Settings {
      get {
        return (_settings);
      }
    }

    #endregion

    #region Public Methods

    ///<summary>
    /// Writes 1 byte of data to the device.
    ///</summary>
    public void Write(int address, byte data) {
      int txDataSize = 3;
      BitVector bvInst = _BuildInstruction(false, address);
      BitVector bvData = _BuildData(new byte[] { data }); //Single data pattern D7 to D0 is supported

      byte[] ucaI2Caddress = new byte[txDataSize]; //Only valid for single data transfer
      byte[] ucaI2CBuffer = new byte[txDataSize]; //Only valid for single data transfer
      // Transmit data packet = 2 Bytes of Address + 1 byte of data

      ucaI2Caddress = bvInst.ToBytes();
      ucaI2CBuffer[0] = ucaI2Caddress[1];
      ucaI2CBuffer[1] = ucaI2Caddress[0];
      ucaI2Caddress = bvData.ToBytes();
      ucaI2CBuffer[2] = ucaI2Caddress[0];

      if (_handler != null) {
        _handler.Write(this._settings.I2CAddress, ucaI2CBuffer);
      }
    }

    ///<summary>
    /// Reads 1 byte of data from the device.
    ///</summary>
    public byte Read(int address) {
      int txDataSize = 2;			//Instruction to be transmitted over I2C. Only valid for single data transfer
      BitVector bvInst = _BuildInstruction(true, address);
      //Single data pattern B7 to B0 is supported
      byte[] ucaI2Caddress = new byte[txDataSize]; //Has instruction part
      byte[] ucaI2CBuffer = new byte[txDataSize];
      ucaI2Caddress = bvInst.ToBytes();
      ucaI2CBuffer[0] = ucaI2Caddress[1];
      ucaI2CBuffer[1] = ucaI2Caddress[0];
      if (_handler != null) {
        byte[] bufferout = _handler.Read(this._settings.I2CAddress, ucaI2CBuffer, 1);
        return (_BuildData(bufferout).ToBytes()[0]);
      }

      return (0);
    }

    public void SetSpeed(I2CSpeed speed) {
      if (_handler != null) {
        _handler.SetSpeed(speed);
      }
    }

    /// <summary>
    /// Gets the I2C communication speed in kbps
    /// For ex: If speed = 400kbps, this function returns 400
    /// </summary>
    public int GetSpeed() {
      if (_handler != null) {
        return _handler.GetSpeed();
      }
      return (int)ERRORS.ERROR_NO_HANDLE;
    }

    /// <summary>
    /// This function returns 0 if the slave who responds to this address is conencted and active
    /// Else it will return a non-zero value 
    /// </summary>
    /// <returns>0 - Success</returns>
    public int Ping(byte i2cAddress) {
      if (_handler != null) {
        return _handler.Ping(i2cAddress);
      }
      return (int)ERRORS.ERROR_NO_HANDLE;
    }

    #endregion Public Methods

    #region Private Methods
    //16 bits instruction pattern holding the address
    private BitVector _BuildInstruction(bool isRead, int address) {
      int instLength = _INSTRUCTION_LENGTH;
      BitVector instruction = new BitVector(instLength);

      BitVector.Section msbSection = BitVector.CreateSection(instLength - 1, 0);

      // Build address section of instruction.

      instruction[msbSection] = address;
      return (_FormatVector(instruction));
    }
    //No header and padding bits required - 8 bits data 
    private BitVector _BuildData(params byte[] data) {
      return (_FormatVector(new BitVector(data)));
    }

    private BitVector _FormatVector(BitVector vector) {

      return vector;

    }

    private void _settings_PropertyChanged(object sender,
      PropertyChangedEventArgs e) {
      _InitializeHandler();

    }

    private void _InitializeHandler() {
      if (_handler != null) {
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
        return _settings;
      }
    }

    public IProtocolHandler AttachHandler(IProtocolHandlerFactory handlerFactory) {
      _handler = (handlerFactory.CreateProtocolHandler(typeof(HscI2CHandler))
        as HscI2CHandler);

      if (_handler != null) {
        _InitializeHandler();
      }

      return (_handler);
    }

    public void RemoveHandler() {
      _handler = null;
    }

    #endregion

    #region IProtocol Members

    public string Name {
      get { return ("I2C"); }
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


      private HscI2CProtocol _protocol;


      public _RegisterController(HscI2CProtocol protocol) {
        _protocol = protocol;
      }

      public void Write(IRegister register) {
        _protocol.Write(register.Address, (byte)register.Data);
      }

      public BitVector Read(IRegister register) {
        return (new BitVector(_REG_LENGTH, _protocol.Read(register.Address)));
      }

    }

  }

}
