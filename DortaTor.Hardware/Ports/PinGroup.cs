using System;

using DortaTor.Common.BitFields;

namespace DortaTor.Hardware.Ports
{
    /// <summary>
    /// Represents a pin group bit field for which its fields can be enabled which 
    /// indicates to read or write to the pin group, or disabled which prevents access 
    /// to the pins.
    /// </summary>
    public class PinGroup : CompositeBitField, IPinField
    {
        string _id;

        private bool _changingDirection;

        /// <summary>
        /// Initializes a new instance of the PinGroup class.
        /// </summary>
        /// <param name="id">A string containing the user defined ID that identifies this object.</param>
        /// <param name="name">A string containing the name of the field.</param>
        /// <param name="description">A string containing a description of the field.</param>
        /// <param name="length">An int containing the number of pins.</param>
        public PinGroup(string id, string name, string description, int length)
            : base(((name == null || name == "") ? id : name), description, length)
        {
            _id = id;
            _changingDirection = false;
        }
        /// <summary>
        /// Gets the user defined ID that identifies this object.
        /// </summary>
        public string ID
        {
            get { return _id; }
        }

        /// <summary>
        /// Gets or sets the direction of the port for the pin group.
        /// </summary>
        public PinDirection Direction
        {
            get
            {
                // Reduces the bit vector to a bool, so a group whose pins differ in direction
                // still reports one value.
                return (bool)(this as IPinField).Direction ? PinDirection.Output : PinDirection.Input;
            }
            set
            {
                (this as IPinField).Direction = new DortaTor.Common.BitVector(Length,
                    value == PinDirection.Output);
            }
        }
        protected override void OnFieldAdded(BitFieldEventArgs e)
        {
            IPinField pinField = e.Field as IPinField;
            if (pinField != null)
            {
                pinField.DirectionChanged += new EventHandler(field_DirectionChanged);
            }
            base.OnFieldAdded(e);
        }
        protected override void OnFieldRemoved(BitFieldEventArgs e)
        {
            IPinField pinField = e.Field as IPinField;
            if (pinField != null)
            {
                pinField.DirectionChanged -= field_DirectionChanged;
            }
            base.OnFieldRemoved(e);
        }
        private void field_DirectionChanged(object sender, EventArgs e)
        {
            if (!_changingDirection)
            {
                this.OnDirectionChanged(new EventArgs());
            }
        }
        protected virtual void OnDirectionChanged(EventArgs e)
        {
            if (this.DirectionChanged != null)
            {
                this.DirectionChanged(this, e);
            }
        }
        #region IPinField Members

        DortaTor.Common.BitVector IPinField.Direction
        {
            get
            {
                DortaTor.Common.BitVector direction =
                    new DortaTor.Common.BitVector(this.Length);
                foreach (var pair in this.Fields)
                {
                    direction[pair.Key] =
                        (pair.Value as IPinField).Direction;
                }
                return direction;
            }
            set
            {
                // Changes are detected per pin, so each pin takes its own bit.
                DortaTor.Common.BitVector direction =
                    new DortaTor.Common.BitVector(this.Length, value);
                if (!((this as IPinField).Direction.Equals(direction)))
                {
                    // Suppresses the event from each child pin so that only one group event is
                    // raised.
                    _changingDirection = true;
                    foreach (var pair in this.Fields)
                    {
                        (pair.Value as IPinField).Direction = direction[pair.Key];
                    }
                    _changingDirection = false;
                    OnDirectionChanged(new EventArgs());
                }
            }
        }
        public event EventHandler DirectionChanged;

        #endregion
    }
}
