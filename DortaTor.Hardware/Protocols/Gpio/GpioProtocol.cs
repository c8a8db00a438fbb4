/*
 * Ties a hardware description and its pin groups to a GpioHandler produced by a factory. Attaching
 * the handler asks each of its pin mappers in turn to map the pin groups, and keeps the first
 * non-null result as MappedGroups; removing the handler clears both. With a handler attached, port
 * reads and direction queries go to it. Without one, they echo the values already on the port, and
 * writes and direction changes do nothing.
 */
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

using DortaTor.Common;
using DortaTor.Hardware.Ports;

namespace DortaTor.Hardware.Protocols.Gpio {
  public class GpioProtocol : IPortProtocol, IPortController {

    private IHardwareInfo _hardwareInfo;

    private IEnumerable<PinGroup> _pinGroups;

    private IEnumerable<PinGroup> _mappedGroups;

    private GpioHandler _handler;


    public GpioProtocol(IHardwareInfo hardwareInfo, IEnumerable<PinGroup> pinGroups) {
      _hardwareInfo = hardwareInfo;
      // Pin groups are kept only when hardware info is also given; otherwise the protocol starts
      // with no groups, so a later mapping has nothing to map.
      if ((_hardwareInfo != null) && (pinGroups != null)) {
        _pinGroups = pinGroups;
      }
      else {
        _pinGroups = Enumerable.Empty<PinGroup>();
      }
      _mappedGroups = Enumerable.Empty<PinGroup>();
      _handler = null;
    }

    public GpioProtocol()
      : this(null, Enumerable.Empty<PinGroup>()) {
    }

    #region Public Properties

    public IHardwareInfo HardwareInfo {
      get { return (_hardwareInfo); }
      // Setting this does not bring back pin groups dropped by the constructor, and it affects
      // MappedGroups only on the next AttachHandler.
      set { _hardwareInfo = value; }
    }

    public IEnumerable<PinGroup> PinGroups {
      get { return (_pinGroups); }
    }

    public IEnumerable<PinGroup> MappedGroups {
      get { return (_mappedGroups); }
    }

    public IEnumerable<IPort> Ports {
      get {
        if (_handler != null) {
          return (_handler.Ports);
        }
        else {
          return (Enumerable.Empty<IPort>());
        }
      }
    }

    #endregion

    #region IPortProtocol Members

    public IProtocolHandler Handler {
      get { return (_handler); }
    }

    public ProtocolSettings Settings {
      get { return (null); }
    }

    public IProtocolHandler AttachHandler(IProtocolHandlerFactory handlerFactory) {
      // The 'as' cast gives null when the factory returns something other than a GpioHandler; the
      // mapping below then yields an empty set and Ports stays empty.
      _handler = (handlerFactory.CreateProtocolHandler(typeof(GpioHandler))
        as GpioHandler);
      // This must follow the assignment above, because _MapPins reads _handler to find the
      // mappers.
      _mappedGroups = _MapPins(_hardwareInfo, _pinGroups);
      return (_handler);
    }

    public void RemoveHandler() {
      _handler = null;
      _mappedGroups = Enumerable.Empty<PinGroup>();
    }

    private IEnumerable<PinGroup> _MapPins(IHardwareInfo hardwareInfo,
      IEnumerable<PinGroup> pinGroups) {

      // Example: with mappers A and B, where A's hardware reference does not match and B's does, A
      // returns null and B's groups are returned; if none match, the result is empty.
      if ((_handler != null) && pinGroups.Any()) {
        foreach (IPinMapper pinMapper in _handler.PinMappers) {
          IEnumerable<PinGroup> mappedGroups = pinMapper.MapPins(hardwareInfo,
            pinGroups);
          if (mappedGroups != null) {
            return (mappedGroups);
          }
        }  
      }
      return (Enumerable.Empty<PinGroup>());
        
    }

    #endregion
    
    #region IProtocol Members
    public string Name {
      get { return ("GPIO"); }
    }

    public string Description {
      get { return (""); }
    }
    #endregion

    #region IPortControllerFactory Members

    /// <summary>
    /// Returns the protocol itself, so every caller shares the same handler and mapping state.
    /// </summary>
    public IPortController CreatePortController() {
      return (this);
    }
    #endregion

    #region IPortController Members
    public BitVector Read(IPort port) {
      if (_handler != null) {
        return (_handler.Read(port));
      }
      else {
        // Without a handler, no hardware is touched and the port's own stored data comes back.
        return (port.Data);
      }
    }

    public void Write(IPort port) {
      if (_handler != null) {
        _handler.Write(port);
      }
    }

    public BitVector GetDirection(IPort port) {
      if (_handler != null) {
        return (_handler.GetDirection(port));
      }
      else {
        return (port.Direction);
      }
    }

    public void SetDirection(IPort port) {
      if (_handler != null) {
        _handler.SetDirection(port);
      }
    }
    #endregion
  }
}
