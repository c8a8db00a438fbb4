/*
 * Wraps a Dictionary that maps BitVector sections to bit fields and notifies code in this assembly
 * whenever a field enters or leaves it, so an owner can attach to and detach from each field's
 * events. Every mutating path (Add, the indexer setter, Remove, and the explicit ICollection Add
 * and Remove) changes the inner dictionary first and raises ValueAdded or ValueRemoved only after
 * that succeeds. Clear works differently: it raises Clearing while the entries are still present
 * and Cleared afterwards, with no per-field removal events. BitFieldEventArgs carries the single
 * field involved.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;

#endregion

namespace DortaTor.Common.BitFields
{
    /// <summary>
    /// Event data naming the one field that was added to or removed from a BitFieldDictionary.
    /// </summary>
    public sealed class BitFieldEventArgs : EventArgs
    {
        #region Constructors

        public BitFieldEventArgs(IBitField field)
        {
            _field = field;
        }

        #endregion

        #region Public Properties

        public IBitField Field
        {
            get
            {
                return _field;
            }
        }

        #endregion

        #region Private Fields

        private IBitField _field;

        #endregion
    }

    /// <summary>
    /// Reads, lookups and enumeration pass straight to the inner dictionary; only writes add event
    /// raising.
    /// </summary>
    public sealed class BitFieldDictionary : IDictionary<BitVector.Section, IBitField>
    {
        #region Constructors

        public BitFieldDictionary()
        {
            _dictionary = new Dictionary<BitVector.Section, IBitField>();
        }

        #endregion

        #region Events

        /// <summary>
        /// These events are internal, so only code in this assembly, such as CompositeBitField, can
        /// subscribe to them.
        /// </summary>
        internal event EventHandler<BitFieldEventArgs> ValueAdded;

        internal event EventHandler<BitFieldEventArgs> ValueRemoved;

        /// <summary>
        /// Clear raises this pair instead of one ValueRemoved per entry; Clearing fires while the
        /// entries can still be enumerated.
        /// </summary>
        internal event EventHandler Clearing;

        internal event EventHandler Cleared;

        #endregion

        #region IDictionary<BitVector.Section,IBitField> Members

        public ICollection<IBitField> Values
        {
            get
            {
                return Dictionary.Values;
            }
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate key before the event line runs, so a failed add
        /// raises nothing.
        /// </summary>
        public void Add(BitVector.Section key, IBitField value)
        {
            Dictionary.Add(key, value);
            OnValueAdded(new BitFieldEventArgs(value));

            return;
        }

        public bool ContainsValue(IBitField value)
        {
            return Dictionary.ContainsValue(value);
        }

        private void OnValueAdded(BitFieldEventArgs e)
        {
            if (ValueAdded != null)
            {
                ValueAdded(this, e);
            }

            return;
        }

        private void OnValueRemoved(BitFieldEventArgs e)
        {
            if (ValueRemoved != null)
            {
                ValueRemoved(this, e);
            }

            return;
        }

        private void OnCleared(EventArgs e)
        {
            if (Cleared != null)
            {
                Cleared(this, e);
            }

            return;
        }

        private void OnClearing(EventArgs e)
        {
            if (Clearing != null)
            {
                Clearing(this, e);
            }

            return;
        }

        public bool ContainsKey(BitVector.Section key)
        {
            return Dictionary.ContainsKey(key);
        }

        public ICollection<BitVector.Section> Keys
        {
            get
            {
                return Dictionary.Keys;
            }
        }

        public bool Remove(BitVector.Section key)
        {
            IBitField field;

            // Looks up the current field before removing it, because the event needs it and the
            // entry is gone after Remove; a missing key leaves field null.
            Dictionary.TryGetValue(key, out field);

            if (Dictionary.Remove(key))
            {
                // A key present with a null value is still removed and returns true, but raises no
                // event.
                if (field != null)
                {
                    OnValueRemoved(new BitFieldEventArgs(field));
                }

                return true;
            }
            else
            {
                return false;
            }
        }

        public bool TryGetValue(BitVector.Section key, out IBitField value)
        {
            return Dictionary.TryGetValue(key, out value);
        }

        public IBitField this[BitVector.Section key]
        {
            get
            {
                // A missing key throws KeyNotFoundException, as Dictionary's indexer does.
                return Dictionary[key];
            }
            set
            {
                IBitField field;

                // Captures any field being replaced so its removal can be reported; for a new key
                // it stays null and only ValueAdded fires.
                Dictionary.TryGetValue(key, out field);

                Dictionary[key] = value;

                // Removal is reported before addition. Setting the same field again under its key
                // raises both, so a subscriber that detaches on removal and attaches on addition
                // ends with exactly one subscription.
                if (field != null)
                {
                    OnValueRemoved(new BitFieldEventArgs(field));
                }

                OnValueAdded(new BitFieldEventArgs(value));

                return;
            }
        }

        #endregion

        #region ICollection<KeyValuePair<BitVector.Section,IBitField>> Members

        void ICollection<KeyValuePair<BitVector.Section, IBitField>>.Add(KeyValuePair<BitVector.Section, IBitField> item)
        {
            // Goes through the ICollection view; a duplicate key throws before ValueAdded is
            // raised.
            Collection.Add(item);
            OnValueAdded(new BitFieldEventArgs(item.Value));

            return;
        }

        public void Clear()
        {
            // Order matters: CompositeBitField detaches from each field in its Clearing handler,
            // which needs the entries still in place.
            OnClearing(new EventArgs());
            Collection.Clear();
            OnCleared(new EventArgs());

            return;
        }

        bool ICollection<KeyValuePair<BitVector.Section, IBitField>>.Contains(KeyValuePair<BitVector.Section, IBitField> item)
        {
            return Collection.Contains(item);
        }

        void ICollection<KeyValuePair<BitVector.Section, IBitField>>.CopyTo(KeyValuePair<BitVector.Section, IBitField>[] array, int arrayIndex)
        {
            Collection.CopyTo(array, arrayIndex);

            return;
        }

        public int Count
        {
            get
            {
                return Collection.Count;
            }
        }

        bool ICollection<KeyValuePair<BitVector.Section, IBitField>>.IsReadOnly
        {
            get
            {
                return Collection.IsReadOnly;
            }
        }

        bool ICollection<KeyValuePair<BitVector.Section, IBitField>>.Remove(KeyValuePair<BitVector.Section, IBitField> item)
        {
            // Removes only when both key and value match the stored pair, using the dictionary's
            // ICollection implementation; on a mismatch nothing is removed or raised.
            if (Collection.Remove(item))
            {
                OnValueRemoved(new BitFieldEventArgs(item.Value));

                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion

        #region IEnumerable<KeyValuePair<BitVector.Section,IBitField>> Members

        public IEnumerator<KeyValuePair<BitVector.Section, IBitField>> GetEnumerator()
        {
            return Dictionary.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return Dictionary.GetEnumerator();
        }

        #endregion

        #region Private Properties

        private Dictionary<BitVector.Section, IBitField> Dictionary
        {
            get
            {
                return _dictionary;
            }
        }

        /// <summary>
        /// The same dictionary typed as a collection of pairs, needed to reach members Dictionary
        /// implements explicitly, such as the pair-taking Add, Remove and Contains.
        /// </summary>
        private ICollection<KeyValuePair<BitVector.Section, IBitField>> Collection
        {
            get
            {
                return _dictionary;
            }
        }

        #endregion

        #region Private Fields

        private Dictionary<BitVector.Section, IBitField> _dictionary;

        #endregion
    }
}
