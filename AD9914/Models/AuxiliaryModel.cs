/*
 * Exposes four single-bit auxiliary settings from the register memory map as bool properties.
 * Reads and writes go straight to the underlying bit fields, so the model keeps no copy of its
 * own. The constructor looks up each field by key and relays its DataChanged event as a
 * property-change notification, so changes made to the same field from anywhere else also reach
 * bound views. The properties are marked to serialize as XML attributes.
 */
namespace AD9914.Models {
    using AD9914.Registers;
    using DortaTor.Common.BitFields;
    using System.Xml.Serialization;

    public class AuxiliaryModel : ModelBase {
        private IBitField _useClearPhaseAccumulator;
        private IBitField _useAutoClearPhaseAccumulator;
        private IBitField _isSineOutputEnabled;
        private IBitField _isMatchedLatencyEnabled;

        public AuxiliaryModel(MemoryMap memoryMap)
            : base("AUXILIARY", "Controls the auxiliary.") {
            _useClearPhaseAccumulator = memoryMap.BitGroupDict["clr_phase_acc"];
            _useAutoClearPhaseAccumulator = memoryMap.BitGroupDict["auto_clr_phase_acc"];
            _isSineOutputEnabled = memoryMap.BitGroupDict["enable_sine_out"];
            _isMatchedLatencyEnabled = memoryMap.BitGroupDict["match_lat_enable"];

            _useClearPhaseAccumulator.DataChanged += delegate { NotifyPropertyChanged("UseClearPhaseAccumulator"); };
            _useAutoClearPhaseAccumulator.DataChanged += delegate { NotifyPropertyChanged("UseAutoClearPhaseAccumulator"); };
            _isSineOutputEnabled.DataChanged += delegate { NotifyPropertyChanged("IsSineOutputEnabled"); };
            _isMatchedLatencyEnabled.DataChanged += delegate { NotifyPropertyChanged("IsMatchedLatencyEnabled"); };
        }

        [XmlAttribute]
        public bool UseClearPhaseAccumulator {
            // The getter casts Data to bool, so the field must hold a boxed bool. The setter
            // raises no notification itself; that comes back through the DataChanged handler wired
            // in the constructor.
            get { return (bool)_useClearPhaseAccumulator.Data; }
            set { _useClearPhaseAccumulator.Data = value; }
        }

        [XmlAttribute]
        public bool UseAutoClearPhaseAccumulator {
            get { return (bool)_useAutoClearPhaseAccumulator.Data; }
            set { _useAutoClearPhaseAccumulator.Data = value; }
        }

        [XmlAttribute]
        public bool IsSineOutputEnabled {
            get { return (bool)_isSineOutputEnabled.Data; }
            set { _isSineOutputEnabled.Data = value; }
        }

        [XmlAttribute]
        public bool IsMatchedLatencyEnabled {
            get { return (bool)_isMatchedLatencyEnabled.Data; }
            set { _isMatchedLatencyEnabled.Data = value; }
        }
    }
}
