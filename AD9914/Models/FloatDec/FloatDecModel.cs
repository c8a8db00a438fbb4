using System;

using DortaTor.Common;
using DortaTor.Common.BitFields;

namespace AD9914.Models.FloatDec
{
    /// <summary>
    /// A value in its unit over a code of Resolution bits that starts at bit Offset of a bit field.
    /// DecValue is the code, Value the value the code stands for; each notifies when the bits
    /// change.
    /// </summary>
    public abstract class FloatDecModel : ModelBase
    {
        protected FloatDecModel(IBitField bitField, string units, int resolution, int offset)
            : base(bitField.Name, bitField.Description)
        {
            BitField = bitField;
            Units = units;
            Resolution = resolution;
            Offset = offset;
            BitField.DataChanged += (o, e) => NotifyValueChanged();
        }

        public IBitField BitField { get; private set; }

        public string Units { get; private set; }

        public int Resolution { get; private set; }

        public int Offset { get; private set; }

        public uint DecValue
        {
            get { return (uint)BitField.Data[Offset + Resolution - 1, Offset]; }
            set
            {
                BitVector data = new BitVector(BitField.Data);
                data[Offset + Resolution - 1, Offset] = new BitVector(Resolution, Math.Min(value, MaximumCode));
                BitField.Data = data;
            }
        }

        public double Value
        {
            get { return ToValue(DecValue); }
            set { DecValue = (uint)Math.Min(Math.Max(Math.Round(ToCode(value)), 0d), MaximumCode); }
        }

        public virtual double Minimum
        {
            get { return 0d; }
        }

        public double Maximum
        {
            get { return ToValue(MaximumCode); }
        }

        public virtual double Increment
        {
            get { return ToValue(1); }
        }

        protected uint MaximumCode
        {
            get { return (uint)((1UL << Resolution) - 1); }
        }

        /// <summary>
        /// The value a code stands for.
        /// </summary>
        protected abstract double ToValue(uint code);

        /// <summary>
        /// The code for a value, before it is rounded and kept within the code's range.
        /// </summary>
        protected abstract double ToCode(double value);

        protected void NotifyValueChanged()
        {
            NotifyPropertyChanged("DecValue");
            NotifyPropertyChanged("Value");
        }

        protected void NotifyScaleChanged()
        {
            NotifyValueChanged();
            NotifyPropertyChanged("Minimum");
            NotifyPropertyChanged("Maximum");
            NotifyPropertyChanged("Increment");
        }
    }

    /// <summary>
    /// A FloatDecModel whose value scales with the system clock.
    /// </summary>
    public abstract class ClockedFloatDecModel : FloatDecModel
    {
        private SystemClockModel _systemClockModel;

        protected ClockedFloatDecModel(IBitField bitField, string units, int resolution, int offset)
            : base(bitField, units, resolution, offset)
        {
        }

        public SystemClockModel SystemClockModel
        {
            get { return _systemClockModel; }
            set
            {
                if (_systemClockModel != null)
                {
                    _systemClockModel.SystemClockChanged -= _SystemClockModel_SystemClockChanged;
                }
                _systemClockModel = value;
                if (_systemClockModel != null)
                {
                    _systemClockModel.SystemClockChanged += _SystemClockModel_SystemClockChanged;
                }
                NotifyScaleChanged();
            }
        }

        /// <summary>
        /// The system clock in MHz, 0 while no clock model is set.
        /// </summary>
        protected double SystemClock
        {
            get { return (_systemClockModel != null) ? _systemClockModel.SystemClock : 0d; }
        }

        private void _SystemClockModel_SystemClockChanged(object sender, EventArgs e)
        {
            NotifyScaleChanged();
        }
    }

    /// <summary>
    /// The destinations of the digital ramp, as the codes of lin_sweep_dest.
    /// </summary>
    public enum RampMode
    {
        FREQUENCY = 0,
        PHASE = 1,
        AMPLITUDE = 2
    }
}
