using DortaTor.Common.BitFields;

namespace AD9914.Models.FloatDec
{
    /// <summary>
    /// A frequency in MHz from a tuning word: FTW / 2^resolution times the system clock.
    /// </summary>
    public class FrequencyModel : ClockedFloatDecModel
    {
        public FrequencyModel(IBitField bitField, int resolution)
            : base(bitField, "MHz", resolution, 0)
        {
        }

        protected override double ToValue(uint code)
        {
            return code / System.Math.Pow(2, Resolution) * SystemClock;
        }

        protected override double ToCode(double value)
        {
            return (SystemClock > 0d) ? value / SystemClock * System.Math.Pow(2, Resolution) : 0d;
        }
    }

    /// <summary>
    /// A time in microseconds from a ramp-rate word counted in periods of SYNC_CLK, the system
    /// clock divided by 24. Minimum and Increment are the times of the codes given for the up/down
    /// buttons.
    /// </summary>
    public class TimeModel : ClockedFloatDecModel
    {
        private const double _SYNC_CLK_DIVIDER = 24d;

        private readonly uint _minimumCode;
        private readonly uint _incrementCode;

        public TimeModel(IBitField bitField, int resolution, int offset, uint minimum, uint increment)
            : base(bitField, "us", resolution, offset)
        {
            _minimumCode = minimum;
            _incrementCode = increment;
        }

        public override double Minimum
        {
            get { return ToValue(_minimumCode); }
        }

        public override double Increment
        {
            get { return ToValue(_incrementCode); }
        }

        protected override double ToValue(uint code)
        {
            return (SystemClock > 0d) ? code * _SYNC_CLK_DIVIDER / SystemClock : 0d;
        }

        protected override double ToCode(double value)
        {
            return value * SystemClock / _SYNC_CLK_DIVIDER;
        }
    }

    /// <summary>
    /// A phase in degrees: code / 2^resolution of a full turn.
    /// </summary>
    public class PhaseModel : FloatDecModel
    {
        public PhaseModel(IBitField bitField, int resolution, int offset)
            : base(bitField, "Deg", resolution, offset)
        {
        }

        protected override double ToValue(uint code)
        {
            return code / System.Math.Pow(2, Resolution) * 360d;
        }

        protected override double ToCode(double value)
        {
            return value / 360d * System.Math.Pow(2, Resolution);
        }
    }

    /// <summary>
    /// An amplitude as a fraction of full scale: code / 2^resolution.
    /// </summary>
    public class AmplitudeModel : FloatDecModel
    {
        public AmplitudeModel(IBitField bitField, string units, int resolution, int offset)
            : base(bitField, units, resolution, offset)
        {
        }

        protected override double ToValue(uint code)
        {
            return code / System.Math.Pow(2, Resolution);
        }

        protected override double ToCode(double value)
        {
            return value * System.Math.Pow(2, Resolution);
        }
    }
}
