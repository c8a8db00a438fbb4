/*
 * Base for GPIO back ends: it owns the lists of pin mappers and ports, which a subclass fills
 * through the protected list properties. Reading and writing port data and direction is left to
 * the subclass. GpioProtocol walks PinMappers when a handler is attached and forwards its port
 * calls here.
 */
using System.Collections.Generic;

using DortaTor.Common;
using DortaTor.Hardware.Ports;

namespace DortaTor.Hardware.Protocols.Gpio {
  public abstract class GpioHandler : IPortController, IProtocolHandler {

    private List<IPinMapper> _pinMapperList;

    private List<IPort> _portList;


    protected GpioHandler() {
      _pinMapperList = new List<IPinMapper>();
      _portList = new List<IPort>();
    }


    #region Public Properties

    /// <summary>
    /// Returns the same list object that PinMapperList exposes, so entries a subclass adds later
    /// show up here too.
    /// </summary>
    public IEnumerable<IPinMapper> PinMappers {
      get { return (_pinMapperList); }
    }

    protected List<IPinMapper> PinMapperList {
      get { return (_pinMapperList); }
    }

    public IEnumerable<IPort> Ports {
      get { return (_portList); }
    }

    protected List<IPort> PortList {
      get { return (_portList); }
    }

    #endregion Public Properties

    #region Abstract Methods

    public abstract BitVector Read(IPort port);

    public abstract void Write(IPort port);

    public abstract BitVector GetDirection(IPort port);

    public abstract void SetDirection(IPort port);

    #endregion

    #region IProtocolHandler Members

    public object TargetIdentifier {
      get { return (null); }
    }

    #endregion
  }
}
