/*
 * Holds the DDS SPI options (connection type, bit order and chip select) and raises
 * PropertyChanged whenever one is set. DdsSpiProtocol listens for that event to push connection
 * and chip select into its handler. The instruction length is fixed at 8 bits and cannot be
 * changed. Defaults are three-wire, MSB first and chip select 0.
 */
using System.ComponentModel;

using DortaTor.Common;

namespace DortaTor.Hardware.Protocols.Spi {
	///<summary>
	///	Represents the settings for a SPI protocol used by DDS families.
	///	This protocol's instruction length is fixed to 8 bits.
	///</summary>
  public class DdsSpiSettings : ProtocolSettings, IChipSelector {

    private const int _INST_LENGTH = 8;


    private SpiConnection _connection;

    private bool _lsbFirst;

    private int _chipSelect;


    public DdsSpiSettings()
      : this(SpiConnection.ThreeWire, false) {
    }

    public DdsSpiSettings(SpiConnection connection)
      : this(connection, false) {
    }

    public DdsSpiSettings(SpiConnection connection, bool lsbFirst) {
      _connection = connection;
      _lsbFirst = lsbFirst;
      // Set through the property, so PropertyChanged is raised during construction, before any
      // protocol can have subscribed; the other two values are written straight to their fields.
      this.ChipSelect = 0;
    }

    public SpiConnection Connection {
      get {
        return (_connection);
      }
      set {
        // Stored without checking; an unsupported type is rejected only when a protocol copies it
        // to its handler.
        _connection = value;
        OnPropertyChanged(new PropertyChangedEventArgs("Connection"));
      }
    }

    public int InstructionLength {
      get {
        return (_INST_LENGTH);
      }
    }
    
    public bool LsbFirst {
      get {
        return (_lsbFirst);
      }
      set {
        _lsbFirst = value;
        OnPropertyChanged(new PropertyChangedEventArgs("LsbFirst"));
      }
    }

    /// <summary>
    /// Target chip select number (target-specific).
    /// </summary>
    public int ChipSelect {
      get {
        return (_chipSelect);
      }
      set {
        _chipSelect = value;
        OnPropertyChanged(new PropertyChangedEventArgs("ChipSelect"));
      }
    }

  }
}
