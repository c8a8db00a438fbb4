/*
 * Holds the I2C device address and bus speed for HSC I2C connections and raises PropertyChanged
 * when either property is set. The constructors store their arguments directly, so they skip both
 * the speed check and the notification. Defaults are address 0x69 and high speed.
 */
using System;
using System.ComponentModel;

using DortaTor.Common;

namespace DortaTor.Hardware.Protocols.I2C {

  /// <summary>
  /// Contains the settings for an HSC I2C connection.
  /// </summary>
  public class HscI2CSettings : ProtocolSettings {


    private byte _I2CAddress;

    private const byte _DEFAULT_I2C_ADDRESS = 0x69;

    private I2CSpeed _I2C_Speed;

    private const I2CSpeed _DEFAULT_I2C_SPEED = I2CSpeed.HIGH_SPEED;




    public HscI2CSettings(byte I2CAddress, I2CSpeed I2CSpeed) {
      _I2CAddress = I2CAddress;
      _I2C_Speed = I2CSpeed;
    }

    public HscI2CSettings(byte I2CAddress) : this(I2CAddress, _DEFAULT_I2C_SPEED){ }

    public HscI2CSettings() : this(_DEFAULT_I2C_ADDRESS, _DEFAULT_I2C_SPEED) { }


    #region Public Properties
    public byte I2CAddress {
      get { return _I2CAddress; }
      set {
        // Any byte value is accepted; no range check is made here.
        _I2CAddress = value;
        OnPropertyChanged(new PropertyChangedEventArgs("I2CAddress"));
      }
    }

    public I2CSpeed I2CSpeed {
      get { return _I2C_Speed; }
      set {
        // Only the low and high values pass; any other I2CSpeed throws ArgumentException and keeps
        // the previous speed.
        if (value == I2CSpeed.LOW_SPEED || value == I2CSpeed.HIGH_SPEED) {
          _I2C_Speed = value;
          OnPropertyChanged(new PropertyChangedEventArgs("I2CSpeed"));
        } else {
          throw (new ArgumentException("Invalid I2C Speed"));
        }
      }

    }
    #endregion Public Properties

  }

}
