namespace AD9914.Models.FloatDec
{
    /// <summary>
    /// One destination of the digital ramp: its two limits and its rising and falling steps.
    /// </summary>
    public class SweepModel : ModelBase
    {
        public SweepModel(FloatDecModel begin, FloatDecModel end, FloatDecModel risingStep, FloatDecModel fallingStep)
            : base("Sweep", "")
        {
            SweepBegin = begin;
            SweepEnd = end;
            RisingStepSize = risingStep;
            FallingStepSize = fallingStep;
        }

        public FloatDecModel SweepBegin { get; private set; }

        public FloatDecModel SweepEnd { get; private set; }

        public FloatDecModel RisingStepSize { get; private set; }

        public FloatDecModel FallingStepSize { get; private set; }
    }
}
