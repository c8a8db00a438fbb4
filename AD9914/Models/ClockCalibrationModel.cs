/*
 * Exposes six clock-calibration fields of the memory map as properties for binding: three are read
 * and written as booleans and three as integers. Each property casts or assigns the bit field's
 * Data directly and holds no copy of its own. Each field's DataChanged event is relayed as a
 * property change under the property's name, so the view follows edits made through the map. Only
 * the trim field gets a list of offered values.
 */
using System.Collections.Generic;

using AD9914.Registers;

using DortaTor.Common;
using DortaTor.Common.BitFields;

namespace AD9914.Models
{
    public class ClockCalibrationModel : ModelBase
    {
        private IBitField _freeRunDivPowDown;
        private IBitField _calClkPowDown;
        private IBitField _dacCalibration;
        private IBitField _digClkPol;
        private IBitField _ddsClkPol;
        private IBitField _decBandgapTrim;

        public ClockCalibrationModel(MemoryMap memoryMap)
            : base("Clock Calibration", "Controls clock calibration settings.")
        {
            // The dictionary keys name the memory-map groups; each field is looked up once and the
            // reference is kept for the model's life.
            _freeRunDivPowDown = memoryMap.BitGroupDict["free_run_div_pow_down"];
            _calClkPowDown = memoryMap.BitGroupDict["cal_clk_pow_down"];
            _dacCalibration = memoryMap.BitGroupDict["dac_calibration"];
            _digClkPol = memoryMap.BitGroupDict["dig_clk_pol"];
            _ddsClkPol = memoryMap.BitGroupDict["dds_clk_pol"];
            _decBandgapTrim = memoryMap.BitGroupDict["dec_bandgap_trim"];

            // Because the model subscribes to the fields instead of notifying in the setters, any
            // change that updates a field refreshes the bound property, and a setter's own write
            // is reported through the same path.
            _freeRunDivPowDown.DataChanged += (o, e) => this.NotifyPropertyChanged("FreeRunDivPowDown");
            _calClkPowDown.DataChanged += (o, e) => this.NotifyPropertyChanged("CalClkPowDown");
            _dacCalibration.DataChanged += (o, e) => this.NotifyPropertyChanged("DacCalibration");
            _digClkPol.DataChanged += (o, e) => this.NotifyPropertyChanged("DigClkPol");
            _ddsClkPol.DataChanged += (o, e) => this.NotifyPropertyChanged("DdsClkPol");
            _decBandgapTrim.DataChanged += (o, e) => this.NotifyPropertyChanged("DecBandgapTrim");

            // Eight values, 0 through 7, are offered for the trim; the setter itself writes
            // whatever value it gets.
            this.DecBandgapTrimValues = new int[] { 0, 1, 2, 3, 4, 5, 6, 7 };
        }

        public bool FreeRunDivPowDown
        {
            get
            {
                // The cast assumes the field stores a boolean; the three integer properties below
                // cast to int in the same way.
                return (bool) _freeRunDivPowDown.Data;
            }
            set
            {
                _freeRunDivPowDown.Data = value;
            }
        }

        public bool CalClkPowDown
        {
            get
            {
                return (bool) _calClkPowDown.Data;
            }
            set
            {
                _calClkPowDown.Data = value;
            }
        }

        public bool DacCalibration
        {
            get
            {
                return (bool) _dacCalibration.Data;
            }
            set
            {
                _dacCalibration.Data = value;
            }
        }

        public int DigClkPol
        {
            get
            {
                return (int) _digClkPol.Data;
            }
            set
            {
                _digClkPol.Data = value;
            }
        }

        public int DdsClkPol
        {
            get
            {
                return (int) _ddsClkPol.Data;
            }
            set
            {
                _ddsClkPol.Data = value;
            }
        }

        public int DecBandgapTrim
        {
            get
            {
                return (int) _decBandgapTrim.Data;
            }
            set
            {
                _decBandgapTrim.Data = value;
            }
        }

        public IEnumerable<int> DecBandgapTrimValues
        {
            get;
            private set;
        }
    }
}
