using System;

using DortaTor.Common;
using DortaTor.Common.BitFields;

namespace AD9914.BitFields
{
    /// <summary>
    /// One of several owners of a shared bit field. It keeps its own value; while selected, its
    /// value is the shared field's: writes go through, becoming selected writes its value into the
    /// shared field, and a change of the shared field becomes its own. While not selected it leaves
    /// the shared field alone.
    /// </summary>
    public class SelectableBitField : IBitField
    {
        private BitVector _data;
        private bool _isSelected;

        public SelectableBitField(string name, string description, IBitField field)
        {
            Name = name;
            Description = description;
            Field = field;
            _data = new BitVector(field.Data);
            Field.DataChanged += _Field_DataChanged;
        }

        public IBitField Field { get; private set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (value != _isSelected)
                {
                    _isSelected = value;
                    if (_isSelected)
                    {
                        Field.Data = _data;
                    }
                }
            }
        }

        public event EventHandler DataAsserted;

        public event EventHandler DataChanged;

        public string Name { get; private set; }

        public string Description { get; private set; }

        public int Length
        {
            get { return Field.Length; }
        }

        public BitVector Data
        {
            get { return _data; }
            set
            {
                if (_isSelected)
                {
                    Field.Data = new BitVector(Length, value);
                }
                else if (_data != value)
                {
                    _data = new BitVector(Length, value);
                    OnDataChanged(new EventArgs());
                }
            }
        }

        public BitVector DefaultData
        {
            get { return Field.DefaultData; }
        }

        public void Assert()
        {
            if (_isSelected)
            {
                Field.Assert();
            }
            if (DataAsserted != null)
            {
                DataAsserted(this, new EventArgs());
            }
        }

        public void Reset()
        {
            Data = DefaultData;
        }

        protected virtual void OnDataChanged(EventArgs e)
        {
            if (DataChanged != null)
            {
                DataChanged(this, e);
            }
        }

        private void _Field_DataChanged(object sender, EventArgs e)
        {
            if (_isSelected && (_data != Field.Data))
            {
                _data = new BitVector(Field.Data);
                OnDataChanged(e);
            }
        }
    }
}
