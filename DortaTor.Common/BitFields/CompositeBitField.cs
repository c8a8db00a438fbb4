/*
 * Builds one BitVector of fixed length out of child bit fields, each placed at a section of it.
 * Reading Data assembles a new vector by writing every child's value into its section, and writing
 * Data slices the given vector by section and assigns each child its part. The constructor hooks
 * the BitFieldDictionary's notifications so that every added child has its DataAsserted and
 * DataChanged forwarded into the base class's notification logic, and every removed or cleared
 * child has them unhooked. The base class walks the enumerator defined here to assert or reset all
 * children.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;

using DortaTor.Common.DataFields;

#endregion

namespace DortaTor.Common.BitFields
{
    public abstract class CompositeBitField : CompositeDataField<BitVector>, IBitField
    {
        #region Constructors

        protected CompositeBitField(string name, string description, int length)
            : base(name, description)
        {
            _length = length;
            _fields = new BitFieldDictionary();

            // Subscribed before any field can be added, so every child gets its forwarding
            // attached.
            _fields.Clearing += _fields_Clearing;
            _fields.ValueAdded += _fields_ValueAdded;
            _fields.ValueRemoved += _fields_ValueRemoved;

            return;
        }

        #endregion

        #region Public Properties

        public BitFieldDictionary Fields
        {
            get
            {
                return _fields;
            }
        }

        #endregion

        #region Public Methods

        public void AddField(BitVector.Section section, IBitField field)
        {
            _fields.Add(section, field);

            return;
        }

        public void AddField(int high, int low, IBitField field)
        {
            _fields.Add(BitVector.CreateSection(high, low), field);

            return;
        }

        public void AddField(int index, IBitField field)
        {
            _fields.Add(BitVector.CreateSection(index), field);

            return;
        }

        /// <summary>
        /// The section spans the field's own length starting at low: a 3-bit field at low 4 gets
        /// the section with high 6 and low 4.
        /// </summary>
        public void AddFullField(int low, IBitField field)
        {
            _fields.Add(BitVector.CreateSection((low + field.Length) - 1, low), field);

            return;
        }

        #endregion

        #region CompositeDataField<BitVector> Overrides

        protected override BitVector GetDefaultData()
        {
            // Bits not covered by any child section keep whatever new BitVector(_length) holds.
            BitVector data = new BitVector(_length);

            foreach (KeyValuePair<BitVector.Section, IBitField> pair in _fields)
            {
                data[pair.Key] = pair.Value.DefaultData;
            }

            return data;
        }

        protected override BitVector GetData()
        {
            BitVector data = new BitVector(_length);

            foreach (KeyValuePair<BitVector.Section, IBitField> pair in _fields)
            {
                data[pair.Key] = pair.Value.Data;
            }

            return data;
        }

        protected override void SetData(BitVector data)
        {
            foreach (KeyValuePair<BitVector.Section, IBitField> pair in _fields)
            {
                // Each child receives the slice at its key; the base Data setter raises at most
                // one DataChanged after this loop.
                pair.Value.Data = data[pair.Key];
            }

            return;
        }

        public override IEnumerator<IDataField<BitVector>> GetEnumerator()
        {
            // Exposes the children in the dictionary's enumeration order for the base class's
            // Assert and Reset loops.
            return _fields.Values.Cast<IDataField<BitVector>>().GetEnumerator();
        }

        #endregion

        #region Protected Event Dispatchers

        /// <summary>
        /// Hooks for subclasses, called after the field's events have been attached or detached.
        /// </summary>
        protected virtual void OnFieldAdded(BitFieldEventArgs e)
        {
            return;
        }

        protected virtual void OnFieldRemoved(BitFieldEventArgs e)
        {
            return;
        }

        #endregion

        #region Private Event Handlers

        /// <summary>
        /// Clear raises no ValueRemoved, so this handler detaches every child while the entries are
        /// still present.
        /// </summary>
        private void _fields_Clearing(object sender, EventArgs e)
        {
            foreach (KeyValuePair<BitVector.Section, IBitField> pair in _fields)
            {
                IBitField field = pair.Value;

                field.DataAsserted -= _field_DataAsserted;
                field.DataChanged -= _field_DataChanged;
            }

            return;
        }

        private void _fields_ValueAdded(object sender, BitFieldEventArgs e)
        {
            // Forwards the child's events into the base class, which decides whether the composite
            // itself raises anything.
            e.Field.DataAsserted += _field_DataAsserted;
            e.Field.DataChanged += _field_DataChanged;

            OnFieldAdded(e);

            return;
        }

        private void _fields_ValueRemoved(object sender, BitFieldEventArgs e)
        {
            e.Field.DataAsserted -= _field_DataAsserted;
            e.Field.DataChanged -= _field_DataChanged;

            OnFieldRemoved(e);

            return;
        }

        private void _field_DataAsserted(object sender, EventArgs e)
        {
            NotifyFieldDataAsserted();

            return;
        }

        private void _field_DataChanged(object sender, EventArgs e)
        {
            NotifyFieldDataChanged();

            return;
        }

        #endregion

        #region IBitField Members

        /// <summary>
        /// Fixed at construction; it sizes every vector that GetData and GetDefaultData build.
        /// </summary>
        public int Length
        {
            get
            {
                return _length;
            }
        }

        #endregion

        #region Private Fields

        private int _length;

        private BitFieldDictionary _fields;

        #endregion
    }
}
