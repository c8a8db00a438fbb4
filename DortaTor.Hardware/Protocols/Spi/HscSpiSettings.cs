/*
 * Holds the HSC SPI options (connection type, instruction length, bit order and chip select) and
 * raises PropertyChanged on every change so HscSpiProtocol can update its handler. The instruction
 * length is limited to 8 or 16 bits and sets the instruction layout the protocol builds. Defaults
 * are three-wire, 16 bits, MSB first and chip select 0.
 */
using System;
using System.ComponentModel;

using DortaTor.Common;

namespace DortaTor.Hardware.Protocols.Spi {

  /// <summary>
  /// Contains the settings for an HSC SPI connection.
  /// </summary>
  public class HscSpiSettings : ProtocolSettings, IChipSelector {

    private const int _DEFAULT_INST_LENGTH = 16;


    private SpiConnection _connection;

    private int _instructionLength;

    private bool _lsbFirst;

    private int _chipSelect;

    public HscSpiSettings()
      : this(SpiConnection.ThreeWire, _DEFAULT_INST_LENGTH, false) {
    }

    public HscSpiSettings(SpiConnection connection)
      : this(connection, _DEFAULT_INST_LENGTH, false) {
    }

    public HscSpiSettings(SpiConnection connection, int instructionLength,
      bool lsbFirst) {

      // Assigns through the properties, so an invalid instruction length throws during
      // construction and each assignment raises PropertyChanged.
      Connection = connection;
      InstructionLength = instructionLength;
      LsbFirst = lsbFirst;
      this.ChipSelect = 0;

    }

    #region Public Properties

    public SpiConnection Connection {
      get {
        return (_connection);
      }
      set {
        // No check here; an unsupported type surfaces only when the protocol copies it to its
        // handler.
        _connection = value;
        OnPropertyChanged(new PropertyChangedEventArgs("Connection"));
      }
    }

    public int InstructionLength {
      get {
        return (_instructionLength);
      }
      set {
        // Only 8 and 16 are accepted; for example, 12 throws and leaves the previous length
        // unchanged.
        if ((value == 8) || (value == _DEFAULT_INST_LENGTH)) {
          _instructionLength = value;
          OnPropertyChanged(new PropertyChangedEventArgs("InstructionLength"));
        }
        else {
          throw (new ArgumentException("Instruction length must be 8 or 16 bits."));
        }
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

    #endregion Public Properties

  }

}
