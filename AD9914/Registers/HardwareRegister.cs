/*
 * Wraps a composite register with a separately held data value, so this object's data can differ
 * from, and be compared with, the wrapped register's. Address, length, default data, name and
 * description are read through from the wrapped register, while Data belongs to this object. A
 * DataAsserted from the wrapped register pulls its data in when ChangeDataOnAssert is set, and its
 * DataChanged is passed on only as WrappedDataChanged without touching local data.
 */
using System;

using DortaTor.Common;
using DortaTor.Common.BitFields;
using DortaTor.Hardware.Registers;

namespace AD9914.Registers
{
    public class HardwareRegister : IRegister, IBitField
    {
        private BitVector _data;

        public HardwareRegister(CompositeRegister wrappedRegister)
        {
            this.WrappedRegister = wrappedRegister;
            this.WrappedRegister.DataChanged += this._WrappedRegister_DataChanged;
            this.WrappedRegister.DataAsserted += this._WrappedRegister_DataAsserted;
            _data = new BitVector(wrappedRegister.Data);
            // Assertions of the wrapped register overwrite local data by default; clearing this
            // flag keeps local edits when the wrapped register asserts.
            this.ChangeDataOnAssert = true;
        }

        #region public properties ...
        public CompositeRegister WrappedRegister { get; private set; }

        public bool ChangeDataOnAssert { get; set; }

        /// <summary>
        /// True when local data matches the wrapped register's current data, for example right
        /// after an assert has brought it across with ChangeDataOnAssert set.
        /// </summary>
        public bool IsDataEqual { get { return Data.Equals(WrappedRegister.Data); } }

        #endregion // public properties

        #region events ...
        public event EventHandler WrappedDataChanged;

        #region event (ReSharper) pattern ...
        protected virtual void OnWrappedDataChanged(EventArgs e)
        {
            if (this.WrappedDataChanged != null)
                this.WrappedDataChanged(this, e);
        }

        protected virtual void OnDataChanged(EventArgs e)
        {
            if (this.DataChanged != null)
                this.DataChanged(this, e);
        }
        protected virtual void OnDataAsserted(EventArgs e)
        {
            if (this.DataAsserted != null)
                this.DataAsserted(this, e);
        }
        #endregion //event (ReSharper) pattern
        #endregion // events

        #region event handlers ...
        private void _WrappedRegister_DataChanged(object sender, EventArgs e)
        {
            this.OnWrappedDataChanged(e);
        }

        private void _WrappedRegister_DataAsserted(object sender, EventArgs e)
        {
            if (this.ChangeDataOnAssert)
                this.Data = WrappedRegister.Data;
        }
        #endregion // event handlers

        #region IRegister Members ...

        public int Address
        {
            get { return this.WrappedRegister.Address; }
        }

        public int Length
        {
            get { return this.WrappedRegister.Length; }
        }

        public BitVector Data
        {
            get { return this._data; }
            set
            {
                // A value that matches under BitVector's != leaves data untouched and raises no
                // DataChanged; otherwise a new vector of this register's Length is built from it.
                if (this._data != value)
                {
                    this._data = new BitVector(this.Length, value);
                    this.OnDataChanged(new EventArgs());
                }
            }
        }

        public BitVector DefaultData
        {
            get { return WrappedRegister.DefaultData; }
        }


        /// <summary>
        /// Raises only this object's DataAsserted; nothing is written to the wrapped register here.
        /// </summary>
        public void Assert()
        {
            this.OnDataAsserted(new System.EventArgs());
        }


        public void Reset()
        {
            // Goes through the Data setter, so DataChanged fires only if current data differed
            // from the default.
            this.Data = this.DefaultData;
        }


        #region event (ReSharper) pattern ...
        public event EventHandler DataAsserted;
        public event EventHandler DataChanged;
        #endregion //event (ReSharper) pattern
        #endregion // IRegister Members

        #region IDisplayInfo implementation ...
        public string Name { get { return WrappedRegister.Name; } }
        public string Description { get { return WrappedRegister.Description; } }
        #endregion //IDisplayInfo implementation
    }
}
