/*
 * Exposes four parallel-port and SYNC_CLK settings from the memory map as bool properties, each
 * marked to serialize as an XML attribute. The constructor fetches every bit group once by key and
 * subscribes to its DataChanged event. The properties then read and write that shared field, and
 * listeners are told of each change.
 */
using DortaTor.Common;
using DortaTor.Common.BitFields;
using AD9914.Registers;
using System.Xml.Serialization;

namespace AD9914.Models
{
  public class ParallelPortModel : ModelBase
  {
    public ParallelPortModel(MemoryMap memoryMap)
      : base("PARALLEL PORT", "Controls the parallel port.")
    {
      _isSyncClkInverted = memoryMap.BitGroupDict["sync_clk_invert"];
      _isSyncClkEnabled = memoryMap.BitGroupDict["enable_syncclk"];
      _isDataPortModeEnabled = memoryMap.BitGroupDict["dp_mode_enable"];
      _useRelieveDataPortIOSync = memoryMap.BitGroupDict["rel_dp_io_sync"];
      _isSyncClkInverted.DataChanged += (o, e) => NotifyPropertyChanged("IsSyncClkInverted");
      // The property is spelled IsSyncclkEnabled with a lowercase c, while the field is
      // _isSyncClkEnabled. The notified name follows the property, which is the name listeners
      // match on.
      _isSyncClkEnabled.DataChanged += (o, e) => NotifyPropertyChanged("IsSyncclkEnabled");
      _isDataPortModeEnabled.DataChanged += (o, e) => NotifyPropertyChanged("IsDataPortModeEnabled");
      _useRelieveDataPortIOSync.DataChanged += (o, e) => NotifyPropertyChanged("UseRelieveDataPortIOSync");
    }

    [XmlAttribute()]
    public bool IsSyncClkInverted
    {
      // The getter casts the field's Data to bool, so this bit group is expected to hold a bool
      // value.
      get { return (bool)_isSyncClkInverted.Data; }
      set { _isSyncClkInverted.Data = value; }
    }

    [XmlAttribute()]
    public bool IsSyncclkEnabled
    {
      get { return (bool)_isSyncClkEnabled.Data; }
      set { _isSyncClkEnabled.Data = value; }
    }

    [XmlAttribute()]
    public bool IsDataPortModeEnabled
    {
      get { return (bool)_isDataPortModeEnabled.Data; }
      set { _isDataPortModeEnabled.Data = value; }
    }

    [XmlAttribute()]
    public bool UseRelieveDataPortIOSync
    {
      get { return (bool)_useRelieveDataPortIOSync.Data; }
      set { _useRelieveDataPortIOSync.Data = value; }
    }

    private IBitField _isSyncClkInverted;
    private IBitField _isSyncClkEnabled;
    private IBitField _isDataPortModeEnabled;
    private IBitField _useRelieveDataPortIOSync;
  }
}
