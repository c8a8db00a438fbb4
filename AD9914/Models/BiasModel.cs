/*
 * Exposes three bias fields of the memory map as integer properties for binding, each paired with
 * a list of values to offer. Reads and writes go straight to the underlying bit fields. Each
 * field's DataChanged event is relayed as a property change under the matching property name, so
 * changes made elsewhere in the map also reach the view.
 */
using System.Collections.Generic;

using AD9914.Registers;

using DortaTor.Common;
using DortaTor.Common.BitFields;

namespace AD9914.Models
{
    public class BiasModel : ModelBase
    {
        private IBitField _rmxFFBias;
        private IBitField _mcsFFBias;
        private IBitField _dacClockFFBias;

        public BiasModel(MemoryMap memoryMap)
            : base("BIAS", "Controls BIAS settings.")
        {
            _rmxFFBias = memoryMap.BitGroupDict["rmx_ff_bias"];
            _mcsFFBias = memoryMap.BitGroupDict["mcs_ff_bias"];
            _dacClockFFBias = memoryMap.BitGroupDict["dac_clk_ff_bias"];

            // The strings passed must match the property names exactly, or bound views will not
            // refresh.
            _rmxFFBias.DataChanged += (o, e) => this.NotifyPropertyChanged("RmxFFBias");
            _mcsFFBias.DataChanged += (o, e) => this.NotifyPropertyChanged("McsFFBias");
            _dacClockFFBias.DataChanged += (o, e) => this.NotifyPropertyChanged("DacClockFFBias");

            // Each bias field offers the values 0 through 3. These lists are set once here, and
            // the setters write any value without checking them.
            this.RmxFFBiasValues = new int[] { 0, 1, 2, 3 };
            this.McsFFBiasValues = new int[] { 0, 1, 2, 3 };
            this.DacClockFFBiasValues = new int[] { 0, 1, 2, 3 };
        }

        public int RmxFFBias
        {
            get
            {
                return (int) _rmxFFBias.Data;
            }
            set
            {
                _rmxFFBias.Data = value;
            }
        }

        public IEnumerable<int> RmxFFBiasValues
        {
            get;
            private set;
        }

        public int McsFFBias
        {
            get
            {
                return (int) _mcsFFBias.Data;
            }
            set
            {
                _mcsFFBias.Data = value;
            }
        }

        public IEnumerable<int> McsFFBiasValues
        {
            get;
            private set;
        }

        public int DacClockFFBias
        {
            get
            {
                return (int) _dacClockFFBias.Data;
            }
            set
            {
                _dacClockFFBias.Data = value;
            }
        }

        public IEnumerable<int> DacClockFFBiasValues
        {
            get;
            private set;
        }
    }
}
