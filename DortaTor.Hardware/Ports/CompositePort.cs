using System;
using System.Collections.Generic;

using DortaTor.Common.BitFields;

namespace DortaTor.Hardware.Ports
{
    /// <summary>
    /// Represents a composite port bit field for which its fields can be enabled which 
    /// indicates to read or write to the port, or disabled which prevents access to the port.
    /// </summary>
    public class CompositePort : CompositeBitField, IPort
    {
        int _address;
        private bool _changingDirection;

        /// <summary>
        /// Initializes a new instance of the CompositePort class.
        /// </summary>
        /// <param name="name">A string containing the name of the field.</param>
        /// <param name="description">A string containing a description of the field.</param>
        /// <param name="length">An int containing the number of pins.</param>
        /// <param name="address">An int containing the address of the port.</param>
        public CompositePort(string name, string description, int length, int address,
            DortaTor.Common.BitVector defaultData, DortaTor.Common.BitVector direction)
            : base(name, description, length)
        {
            _address = address;
            // Pin i takes bit i of defaultData and direction, so both vectors need at least length
            // bits.
            for (int i = 0; i < length; i++)
            {
                this.AddField(i, new Pin(string.Format("{0}[{1}]", name, i), "", defaultData[i], direction[i]));
            }
            // Pins added in the loop above already hook their DirectionChanged handlers through
            // OnFieldAdded.
            _changingDirection = false;
        }
        protected override void OnFieldAdded(BitFieldEventArgs e)
        {
            IPinField pinField = e.Field as IPinField;
            if (pinField != null)
            {
                // Handlers are attached when fields are added and removed when they are removed,
                // so a removed pin no longer notifies the port.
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
            // While the Direction setter updates pins one at a time, their individual events are
            // suppressed and one port event is raised afterwards.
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
        /// <summary>
        /// Gets or sets the direction of the port for the pins.
        /// </summary>
        public DortaTor.Common.BitVector Direction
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
                // Setting the same directions does nothing and raises no event.
                if (!(this.Direction.Equals(value)))
                {
                    DortaTor.Common.BitVector direction = 
                        new DortaTor.Common.BitVector(this.Length, value);
                    // The flag must be set before the loop and cleared before the final raise;
                    // otherwise one event fires per changed pin.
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

        /// <summary>
        /// Gets the address of the port.
        /// </summary>
        public int Address
        {
            get { return _address; }
        }

        /// <summary>
        /// Gets the instance of a pin.
        /// </summary>
        /// <param name="index">An int containing the pin location.</param>
        /// <returns>An Pin containing access to the pin specified.</returns>
        public IPinField GetPin(int index)
        {
            // The index is the position in Fields.Values order, and an out-of-range index throws.
            return new List<IBitField>(this.Fields.Values)[index] as IPinField;
        }
    }
}
