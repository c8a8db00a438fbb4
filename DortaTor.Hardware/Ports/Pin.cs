using System;

using DortaTor.Common.BitFields;

namespace DortaTor.Hardware.Ports
{
    /// <summary>
    /// Represents a pin and it's direction (input or output).
    /// </summary>
    public class Pin : SimpleBitField, IPinField
    {
        private PinDirection _direction;

        /// <summary>
        /// Initializes a new instance of the Pin class.
        /// </summary>
        /// <param name="name">A string containing the name of the field.</param>
        /// <param name="description">A string containing a description of the field.</param>
        /// <param name="defaultData">An int containing the default value of the pin.</param>
        /// <param name="direction">The direction of the pin.</param>
        public Pin(string name, string description, int defaultData, PinDirection direction)
            : base(name, description, new DortaTor.Common.BitVector(1, defaultData))
        {
            _direction = direction;
        }
        internal Pin(string name, string description, 
            DortaTor.Common.BitVector defaultData,
            DortaTor.Common.BitVector direction)
            : base(name, description, defaultData)
        {
            // A pin holds exactly one bit, so a longer default value is rejected.
            if (defaultData.Length != 1)
            {
                throw new ArgumentException("Pin default data length must be equal to 1.", "defaultData");
            }
            (this as IPinField).Direction = direction;
        }
        #region IPinField Members
        public PinDirection Direction
        {
            get { return _direction; }

            set
            {
                // Setting the same direction raises no event, which keeps group and port
                // notifications limited to real changes.
                if (value != _direction)
                {
                    _direction = value;

                    // Raise DirectionChanged event
                    OnDirectionChanged(new EventArgs());
                }
            }
        }
        protected virtual void OnDirectionChanged(EventArgs e)
        {
            if (DirectionChanged != null)
            {
                DirectionChanged(this, e);
            }
        }

        DortaTor.Common.BitVector IPinField.Direction
        {
            get
            {
                // Output maps to bit 1 and input to bit 0.
                return this.Direction == PinDirection.Output ?
                    new DortaTor.Common.BitVector(1, 1) :
                    new DortaTor.Common.BitVector(1, 0);
            }
            set 
            {
                Direction = (bool)value ? PinDirection.Output : PinDirection.Input;
            }
        }
        public event EventHandler DirectionChanged;

        #endregion
    }
}
