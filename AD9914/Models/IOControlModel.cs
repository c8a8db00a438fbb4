/*
 * Wraps two I/O control bits, keyed lsb_first and sdio_in_only, from the memory map as bool
 * properties. Reads and writes go straight to the bit fields, and each field's DataChanged is
 * relayed as a property-change notification, so views follow register changes from any source.
 * Both properties serialize as XML attributes.
 */
namespace AD9914.Models {
    using AD9914.Registers;
    using DortaTor.Common.BitFields;
    using System.Xml.Serialization;

    public class IOControlModel : ModelBase {
        private IBitField _isLsbFirstEnabled;
        private IBitField _useSdioInputOnly;

        public IOControlModel(MemoryMap memoryMap)
            : base("IO CONTROL", "Controls the IO.") {
            _isLsbFirstEnabled = memoryMap.BitGroupDict["lsb_first"];
            _useSdioInputOnly = memoryMap.BitGroupDict["sdio_in_only"];

            _isLsbFirstEnabled.DataChanged += delegate { NotifyPropertyChanged("IsLsbFirstEnabled"); };
            _useSdioInputOnly.DataChanged += delegate { NotifyPropertyChanged("UseSdioInputOnly"); };
        }

        [XmlAttribute]
        public bool IsLsbFirstEnabled {
            get { return (bool)_isLsbFirstEnabled.Data; }
            set { _isLsbFirstEnabled.Data = value; }
        }

        [XmlAttribute]
        public bool UseSdioInputOnly {
            get { return (bool)_useSdioInputOnly.Data; }
            set { _useSdioInputOnly.Data = value; }
        }
    }
}
