/*
 * Leaf bit field that holds one BitVector value next to the default it started from and is sized
 * by. Setting Data replaces the stored vector and raises DataChanged only when the new value
 * differs, and Reset goes through that same setter with the default. Assert raises DataAsserted
 * every time it is called, with no change check.
 */
#region Using Directives

using System;

using DortaTor.Common.DataFields;

#endregion

namespace DortaTor.Common.BitFields
{
    public class SimpleBitField : IBitField
    {
        #region Constructors

        public SimpleBitField(string name, string description, BitVector defaultData)
        {
            _name = name;
            _description = description;
            _defaultData = defaultData;
            // A new vector built from the default, so the stored value is a different object from
            // DefaultData.
            _data = new BitVector(defaultData);

            return;
        }

        #endregion

        #region Event Dispatchers

        protected virtual void OnDataAsserted(EventArgs e)
        {
            if (DataAsserted != null)
            {
                DataAsserted(this, e);
            }

            return;
        }

        protected virtual void OnDataChanged(EventArgs e)
        {
            if (DataChanged != null)
            {
                DataChanged(this, e);
            }

            return;
        }

        #endregion

        #region IBitField Members

        public int Length
        {
            get
            {
                // Read from the default, so it stays the same whatever Data is later assigned.
                return _defaultData.Length;
            }
        }

        public BitVector Data
        {
            get
            {
                return _data;
            }
            set
            {
                // When != reports no difference, the stored vector is kept and no event fires.
                if (_data != value)
                {
                    // The new vector is constructed with the default's length from the given
                    // value.
                    _data = new BitVector(_defaultData.Length, value);

                    OnDataChanged(new EventArgs());
                }

                return;
            }
        }

        public BitVector DefaultData
        {
            get
            {
                return _defaultData;
            }
        }

        public void Assert()
        {
            // Raised unconditionally; a composite parent filters out repeated asserts.
            OnDataAsserted(new EventArgs());

            return;
        }

        public void Reset()
        {
            // Routes through the Data setter, so its change check and DataChanged apply to resets
            // too.
            Data = _defaultData;

            return;
        }

        public event EventHandler DataAsserted;

        public event EventHandler DataChanged;

        #endregion

        #region IDisplayInfo Members

        public string Name
        {
            get
            {
                return _name;
            }
        }

        public string Description
        {
            get
            {
                return _description;
            }
        }

        #endregion

        #region Private Fields

        string _name;
        string _description;
        BitVector _data;
        BitVector _defaultData;

        #endregion
    }
}
