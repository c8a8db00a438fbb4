/*
 * Base for pin mappers tied to one hardware reference. The public MapPins runs the subclass
 * mapping only when the given hardware matches that reference. Otherwise it returns null, which
 * GpioProtocol reads as a signal to try the next mapper.
 */
using System.Collections.Generic;

using DortaTor.Common;
using DortaTor.Hardware.Ports;

namespace DortaTor.Hardware.Protocols.Gpio {
  public abstract class GpioMapper : IPinMapper {
    
    private HardwareReference _hardwareRef;

    #region Constructors

    protected GpioMapper(HardwareReference hardwareRef) {
      _hardwareRef = hardwareRef;
    }

    /// <summary>
    /// With this constructor, HardwareRef must be set before MapPins is called, because the match
    /// check dereferences it.
    /// </summary>
    protected GpioMapper() : this(null) { }

    #endregion

    #region Abstract Methods

    protected abstract IEnumerable<PinGroup> MapPins(
      IEnumerable<PinGroup> pinGroups);

    #endregion

    #region Properties

    public HardwareReference HardwareRef {
      get { return _hardwareRef; }
      protected set { _hardwareRef = value; }
    }

    #endregion

    #region IPinMapper Members

    public IEnumerable<PinGroup> MapPins(IHardwareInfo hardwareInfo,
      IEnumerable<PinGroup> pinGroups) {

      if (_hardwareRef.IsMatch(hardwareInfo)) {
        return (MapPins(pinGroups));
      }
      else {
        return (null);
      }
    }

    #endregion
  }
}
