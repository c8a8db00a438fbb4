/*
 * Exposes five multichip-sync settings of the memory map as typed properties: two enables, a sync
 * flag and two integer delay selectors. The constructor looks up each bit group once by its key
 * and keeps it, so every getter and setter reads or writes that shared field directly. Each
 * field's DataChanged event is forwarded as a property-change notification under the property's
 * name.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

using DortaTor.Common;
using DortaTor.Hardware;
using DortaTor.Common.BitFields;
using AD9914.Registers;

namespace AD9914.Models
{
  public class MultiChipSyncModel : ModelBase
  {
    public MultiChipSyncModel(MemoryMap memoryMap)
      : base("MULTICHIP SYNC", "Controls the multichip sync.")
    {
      _isSyncOutEnabled = memoryMap.BitGroupDict["sync_out_enable"];
      _isMcsOneTimeShotEnabled = memoryMap.BitGroupDict["mcs_ot_shot_enable"];
      _multiChipSync = memoryMap.BitGroupDict["multi_chip_sync"];
      _syncInDelaySel = memoryMap.BitGroupDict["sync_in_delay_sel"];
      _syncOutDelaySel = memoryMap.BitGroupDict["sync_out_delay_sel"];
      // The notified names must match the property names exactly, or listeners that match on the
      // name miss the update.
      _isSyncOutEnabled.DataChanged += (o, e) => NotifyPropertyChanged("IsSyncOutEnabled");
      _isMcsOneTimeShotEnabled.DataChanged += (o, e) => NotifyPropertyChanged("IsMcsOneTimeShotEnabled");
      _multiChipSync.DataChanged += (o, e) => NotifyPropertyChanged("MultiChipSync");
      _syncInDelaySel.DataChanged += (o, e) => NotifyPropertyChanged("SyncInDelaySel");
      _syncOutDelaySel.DataChanged += (o, e) => NotifyPropertyChanged("SyncOutDelaySel");
      // Eight choices, 0 through 7, are offered for each delay selector; the setters write the int
      // they are given unchanged and do not consult these lists.
      SyncInDelaySelValues = new int[] { 0, 1, 2, 3, 4, 5, 6, 7 };
      SyncOutDelaySelValues = new int[] { 0, 1, 2, 3, 4, 5, 6, 7 };
    }

    [XmlAttribute()]
    public bool IsSyncOutEnabled
    {
      get { return (bool)_isSyncOutEnabled.Data; }
      set { _isSyncOutEnabled.Data = value; }
    }

    [XmlAttribute()]
    public bool IsMcsOneTimeShotEnabled
    {
      get { return (bool)_isMcsOneTimeShotEnabled.Data; }
      set { _isMcsOneTimeShotEnabled.Data = value; }
    }

    /// <summary>
    /// Unlike the two enables above, this property has no [XmlAttribute], so XmlSerializer would
    /// write it as a child element rather than an attribute.
    /// </summary>
    public bool MultiChipSync
    {
      get { return (bool)_multiChipSync.Data; }
      set { _multiChipSync.Data = value; }
    }

    public int SyncInDelaySel
    {
      get { return (int)_syncInDelaySel.Data; }
      set { _syncInDelaySel.Data = value; }
    }

    /// <summary>
    /// The private setter leaves the constructor as the only place in this class that fills this
    /// list.
    /// </summary>
    public IEnumerable<int> SyncInDelaySelValues { get; private set; }

    public int SyncOutDelaySel
    {
      get { return (int)_syncOutDelaySel.Data; }
      set { _syncOutDelaySel.Data = value; }
    }

    public IEnumerable<int> SyncOutDelaySelValues { get; private set; }

    private IBitField _isSyncOutEnabled;
    private IBitField _isMcsOneTimeShotEnabled;
    private IBitField _multiChipSync;
    private IBitField _syncInDelaySel;
    private IBitField _syncOutDelaySel;
  }
}
