using System.Collections.Generic;
using System.Xml.Serialization;

using DortaTor.Common;
using DortaTor.Common.BitFields;
using DortaTor.Hardware;
using DortaTor.Hardware.Ports;
using AD9914.Registers;

namespace AD9914.Models
{
  /// <summary>
  /// Exposes the OSK controls as bool properties: two are backed by bit groups of the memory map
  /// and one by the EXTAMPCTL pin group. All three are fetched once in the constructor and read or
  /// written directly by the properties. Each one's DataChanged event raises the matching
  /// property-change notification.
  /// </summary>
  public class OskModel : ModelBase
  {
    public OskModel(MemoryMap memoryMap, Dictionary<string, PinGroup> pinGroups)
      : base("OSK", "Controls the OSK.")
    {
      _isOskEnabled = memoryMap.BitGroupDict["osk_enable"];
      _isExternalOskEnabled = memoryMap.BitGroupDict["ext_osk_enable"];
      // The pin groups come from a plain Dictionary, so a missing EXTAMPCTL key throws
      // KeyNotFoundException here. The pin group is held through the same IBitField interface as
      // the register bits.
      _isExternalOskPinActivated = pinGroups["EXTAMPCTL"];
      _isOskEnabled.DataChanged += (o, e) => NotifyPropertyChanged("IsOskEnabled");
      _isExternalOskEnabled.DataChanged += (o, e) => NotifyPropertyChanged("IsExternalOskEnabled");
      _isExternalOskPinActivated.DataChanged += (o, e) => NotifyPropertyChanged("IsExternalOskPinActivated");
    }

    [XmlAttribute()]
    public bool IsOskEnabled
    {
      get { return (bool)_isOskEnabled.Data; }
      set { _isOskEnabled.Data = value; }
    }

    [XmlAttribute()]
    public bool IsExternalOskEnabled
    {
      get { return (bool)_isExternalOskEnabled.Data; }
      set { _isExternalOskEnabled.Data = value; }
    }

    [XmlAttribute()]
    public bool IsExternalOskPinActivated
    {
      get { return (bool)_isExternalOskPinActivated.Data; }
      set { _isExternalOskPinActivated.Data = value; }
    }

    private IBitField _isOskEnabled;
    private IBitField _isExternalOskEnabled;
    private IBitField _isExternalOskPinActivated;
  }
}
