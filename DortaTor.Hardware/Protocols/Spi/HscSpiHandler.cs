/*
 * Base for SPI back ends that exchange raw bytes with a device; subclasses implement the
 * transfers. The protocol classes set connection type and chip select after attaching. Connection
 * accepts only the types that SupportsConnection allows, and subclasses can change that set by
 * overriding it.
 */
using System;

using DortaTor.Common;

namespace DortaTor.Hardware.Protocols.Spi {
  public abstract class HscSpiHandler : IProtocolHandler, IChipSelector {
    #region Fields

    private SpiConnection _connection;

    #endregion

    #region Public Methods

    public abstract byte[] Read(byte[] writeData, int readLength);

    public abstract void Write(byte[] writeData);

    #endregion

    #region Constructors

    protected HscSpiHandler() {
      // Starts in four-wire mode while both settings classes default to three-wire; the protocols
      // overwrite this on attach. The field is written directly, so SupportsConnection is not
      // consulted here.
      this._connection = SpiConnection.FourWire;
      ChipSelect = 0;
    }

    #endregion

    #region Public Properties

    public SpiConnection Connection {
      get {
        return (_connection);
      }
      set {
        // Calls the virtual check, so a subclass override decides which assignments succeed; a
        // rejected value leaves the previous connection in place.
        if (SupportsConnection(value)) {
          _connection = value;
        }
        else {
          throw new ArgumentException(
            "SPI connection type not supported by hardware.");
        }
      }
    }

    public virtual bool SupportsConnection(SpiConnection connection) {
      return ((connection == SpiConnection.ThreeWire) ||
        (connection == SpiConnection.FourWire));
    }

    #endregion

    #region IProtocolHandler Members

    public object TargetIdentifier {
      get { return (null); }
    }

    #endregion

    #region IChipSelector Members

    /// <summary>
    /// A plain auto-property with no check or notification; the protocols copy the settings value
    /// into it.
    /// </summary>
    public int ChipSelect {
      get;
      set;
    }
     #endregion
  }

}
