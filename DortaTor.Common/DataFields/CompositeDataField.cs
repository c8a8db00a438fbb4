/*
 * Base for a data field made of child fields that merges the children's notifications into the
 * composite's own DataChanged and DataAsserted. Three flags carry the state: _isActive mutes
 * events while the composite itself drives its children through Data, Assert or Reset;
 * _isItemChanged records that some child changed; and _hasAsserted records whether an assert has
 * already been reported since the last change. After each driven operation at most one event is
 * raised for the whole batch. Subclasses supply GetData, SetData, GetDefaultData and the child
 * enumerator.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;

using DortaTor.Common.Xml;

#endregion

namespace DortaTor.Common.DataFields
{
    public abstract class CompositeDataField<TData> : IDataField<TData>, IEnumerable<IDataField<TData>>
    {
        #region Constructors

        protected CompositeDataField(string name, string description)
        {
            _name = name;
            _description = description;
            _hasAsserted = true; // initialize to true, so that event will not spontaneously fire
            _isItemChanged = false;
            _isActive = false;
        }

        #endregion

        #region Events

        public event EventHandler DataAsserted;

        public event EventHandler DataChanged;

        #endregion

        #region Event Dispatchers

        protected virtual void OnDataAsserted(EventArgs e)
        {
            // Fires once per change: after DataChanged clears _hasAsserted, the first assert
            // raises and sets it again, so if children A and B assert in turn, only A's assert
            // reaches listeners.
            if (!_isActive && !_hasAsserted)
            {
                if (DataAsserted != null)
                {
                    DataAsserted(this, e);
                }

                _hasAsserted = true;
            }

            return;
        }

        protected virtual void OnDataChanged(EventArgs e)
        {
            // Nothing fires unless a child reported a change; firing also re-arms the next assert.
            if (!_isActive && _isItemChanged)
            {
                if (DataChanged != null)
                {
                    DataChanged(this, e);
                }

                _isItemChanged = false;
                _hasAsserted = false;
            }

            return;
        }

        protected void NotifyFieldDataAsserted()
        {
            OnDataAsserted(new EventArgs());

            return;
        }

        protected void NotifyFieldDataChanged()
        {
            // Recorded even while _isActive mutes the event, so the change is still reported once
            // the driving operation ends.
            _isItemChanged = true;
            OnDataChanged(new EventArgs());

            return;
        }

        #endregion

        #region IDataField<TData> Members

        public TData Data
        {
            get
            {
                return GetData();
            }
            set
            {
                // Mutes per-child events while SetData writes the children; the call after it
                // raises one DataChanged, and only if some child changed.
                _isActive = true;
                SetData(value);
                _isActive = false;
                OnDataChanged(new EventArgs());

                return;
            }
        }

        abstract protected TData GetDefaultData();

        public TData DefaultData
        {
            get
            {
                return GetDefaultData();
            }
        }

        abstract protected TData GetData();

        abstract protected void SetData(TData data);

        public void Assert()
        {
            _isActive = true;

            foreach (IDataField<TData> dataField in this)
            {
                dataField.Assert();
            }

            _isActive = false;
            // Cleared so that this explicit assert is reported even if one was already reported
            // since the last change.
            _hasAsserted = false;

            OnDataAsserted(new EventArgs());

            return;
        }

        public void Reset()
        {
            _isActive = true;

            foreach (IDataField<TData> dataField in this)
            {
                dataField.Reset();
            }

            _isActive = false;

            // Each child reset that changed data has set _isItemChanged, so this single call
            // reports them all together.
            OnDataChanged(new EventArgs());

            return;
        }

        abstract public IEnumerator<IDataField<TData>> GetEnumerator();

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

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region Private Fields

        private string _name;
        private string _description;
        private bool _hasAsserted;
        private bool _isItemChanged;
        private bool _isActive;

        #endregion
    }
}
