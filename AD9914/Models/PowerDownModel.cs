/*
 * Binds four power-down bit groups of the memory map to bool properties. Getters cast the group's
 * bits to bool and setters write them back, so the model keeps no copy of its own. Each group's
 * DataChanged raises PropertyChanged for its matching property, so changes made through other
 * owners of the same bits also reach bound views. The XmlAttribute marks let XmlSerializer write
 * the four flags as attributes.
 */
namespace AD9914.Models {
    using AD9914.Registers;
    using DortaTor.Common.BitFields;
    using System.Xml.Serialization;

    /// <summary>
    /// Exposes the chip's power-down bits as bool properties.
    /// </summary>
    public class PowerDownModel : ModelBase {
        private IBitField _isDigitalPowerDown;
        private IBitField _isDacPowerDown;
        private IBitField _isRefClkInputPowerDown;
        private IBitField _isExternalPowerDownControl;

        public PowerDownModel(MemoryMap memoryMap)
            : base("POWER DOWN", "Controls the power-down.") {
            _isDigitalPowerDown = memoryMap.BitGroupDict["digital_pow_down"];
            _isDacPowerDown = memoryMap.BitGroupDict["dac_pow_down"];
            _isRefClkInputPowerDown = memoryMap.BitGroupDict["refclk_input_pow_down"];
            _isExternalPowerDownControl = memoryMap.BitGroupDict["ext_pow_down_ctl"];

            // Anonymous delegates ignore the event's arguments; any change to the group notifies
            // its one property.
            _isDigitalPowerDown.DataChanged += delegate { NotifyPropertyChanged("IsDigitalPowerDown"); };
            _isDacPowerDown.DataChanged += delegate { NotifyPropertyChanged("IsDacPowerDown"); };
            _isRefClkInputPowerDown.DataChanged += delegate { NotifyPropertyChanged("IsRefClkInputPowerDown"); };
            _isExternalPowerDownControl.DataChanged += delegate { NotifyPropertyChanged("IsExternalPowerDownControl"); };
        }

        /// <summary>
        /// XmlSerializer writes this property as an attribute rather than an element.
        /// </summary>
        [XmlAttribute]
        public bool IsDigitalPowerDown {
            get { return (bool)_isDigitalPowerDown.Data; }
            set { _isDigitalPowerDown.Data = value; }
        }

        [XmlAttribute]
        public bool IsDacPowerDown {
            get { return (bool)_isDacPowerDown.Data; }
            set { _isDacPowerDown.Data = value; }
        }

        [XmlAttribute]
        public bool IsRefClkInputPowerDown {
            get { return (bool)_isRefClkInputPowerDown.Data; }
            set { _isRefClkInputPowerDown.Data = value; }
        }

        [XmlAttribute]
        public bool IsExternalPowerDownControl {
            get { return (bool)_isExternalPowerDownControl.Data; }
            set { _isExternalPowerDownControl.Data = value; }
        }
    }
}
