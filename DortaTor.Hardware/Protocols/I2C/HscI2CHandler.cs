/*
 * Base for I2C back ends: subclasses read from, write to and ping devices by I2C address, and get
 * or set the bus speed. HscI2CProtocol forwards its byte-level transfers and speed requests here.
 * TargetIdentifier always returns null.
 */
using DortaTor.Common;

namespace DortaTor.Hardware.Protocols.I2C {
  public abstract class HscI2CHandler : IProtocolHandler {

    #region Public Methods
    
    public abstract byte[] Read(byte i2cAddress, byte[] writeData, int readLength);

    public abstract void Write(byte i2cAddress, byte[] writeData);

    public abstract void SetSpeed(I2CSpeed speed);

    public abstract int GetSpeed();

    public abstract int Ping(byte i2cAddress);

    #endregion Public Methods

    #region Constructors

    protected HscI2CHandler()
      : base() {
    }
    #endregion Constructors

    #region IProtocolHandler Members

    public object TargetIdentifier {
      get { return (null); }
    }

    #endregion IProtocolHandler Members

  }

}
