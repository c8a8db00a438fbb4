/*
 * Presents an IBitField as editable text. Data and DefaultData are the field's values in
 * NumberBase (hex by default), optionally split into space-separated groups of PackLength digits.
 * Setting Data parses the text back into the field, and the field's DataChanged event reformats
 * Data and notifies the view. Changing NumberBase or PackLength reformats both strings.
 */
using System;
using System.Linq;
using DortaTor.Common;
using DortaTor.Common.BitFields;
using DortaTor.Common.DataFields;
using AD9914.Models;

namespace AD9914.ViewModels
{
    public class BitFieldViewModel : Models.ModelBase
    {
        private string _data;
        private string _defaultData;

        private int _numberBase;
        private int _packLength;

        public BitFieldViewModel(IBitField bitField)
            : base(bitField.Name, bitField.Description)
        {
            BitField = bitField;
            // This subscription keeps the text current when the field changes from elsewhere, such
            // as a register read.
            BitField.DataChanged += _BitField_DataChanged;
            _numberBase = 16;
            _packLength = 0;
            _SetStrings();
        }

        public IBitField BitField { get; private set; }

        public string Data
        {
            get { return _data; }
            // No notification is raised here; the text is reformatted only if the field raises
            // DataChanged after being written.
            set { _data = value; _SetData(); }
        }

        public string DefaultData
        {
            get { return _defaultData; }
            private set { _defaultData = value; }
        }

        public int Length
        {
            get { return BitField.Length; }
        }

        public int NumberBase
        {
            get { return _numberBase; }
            set
            {
                // Both strings are reformatted in the new base, so the text a user types
                // afterwards must be in that base.
                _numberBase = value;
                _SetStrings();

                NotifyPropertyChanged("NumberBase");
            }
        }

        public int PackLength
        {
            get { return _packLength; }
            set
            {
                _packLength = value;
                _SetStrings();

                NotifyPropertyChanged("PackLength");
            }
        }

        private void _BitField_DataChanged(object sender, EventArgs e)
        {
            _data = _Convert(BitField.Data);
            NotifyPropertyChanged("Data");
        }

        private void _SetData()
        {
            BitField.Data = _Convert(_data);
        }

        private void _SetStrings()
        {
            _defaultData = _Convert(BitField.DefaultData);
            _data = _Convert(BitField.Data);
            NotifyPropertyChanged("Data");
            NotifyPropertyChanged("DefaultData");
        }

        /// <summary>
        /// Grouping starts at the left and the last group takes the remainder. With PackLength 4
        /// and a formatted value of "1A2B3C", the groups are "1A2B" and "3C", giving "1A2B 3C". A
        /// PackLength of zero or less returns the string unchanged.
        /// </summary>
        private string _Convert(BitVector bv)
        {
            string str = bv.ToString(NumberBase);
            if (PackLength > 0)
            {
                string pack = "";
                for (int i = 0; i < str.Length; i += PackLength)
                {
                    int packCount = Math.Min(PackLength, str.Length - i);
                    // Each pass prefixes a space, so the leading one is trimmed after the loop.
                    pack = String.Format("{0} {1}", pack, str.Substring(i, packCount));
                }
                str = pack.Trim();
            }
            return str;
        }

        private BitVector _Convert(string bvString)
        {
            // Group spaces are removed before parsing, so packed text round-trips. Parsing uses
            // the current NumberBase.
            return BitVector.Parse(bvString.Replace(" ", ""), NumberBase);
        }
    }
}
