/*
 * Keeps a programmable-modulus setting in three equivalent forms and keeps them in step: an output
 * frequency, an integer ratio M/N of that frequency to the system clock, and three bit fields in
 * the memory map (base frequency word, modulus limit, modulus step). Setting OutputFrequency
 * derives M and N, and setting M or N derives the frequency; both paths then rewrite the bit
 * fields. A change arriving from the bit fields instead derives N and M from them. A flag set
 * while the model writes the fields stops those writes from echoing back, and the greatest common
 * factor of M and N decides whether ReduceCommand is available.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Input;

using AD9914.BitFields;
using AD9914.Commands;
using AD9914.Registers;
using AD9914.ViewModels;

using DortaTor.Common;
using DortaTor.Common.BitFields;

namespace AD9914.Models
{
    public class ModulusModel : ModelBase
    {
        /// <summary>
        /// This is 2^32, the scale of the frequency word, which holds the fraction M/N times 2^32.
        /// </summary>
        private const double _BIT_SCALE = 4294967296.0;

        private double _fout;

        private ulong _m;

        private ulong _n;

        private ulong _gcf;

        private bool _isReducible;

        /// <summary>
        /// True only while _RefreshBitFields writes the three fields, so their DataChanged handlers
        /// skip recomputing M and N from half-written values.
        /// </summary>
        private bool _isActive;

        private IBitField _isEnabled;

        private DelegatedCommand _reduceCommand;

        public ModulusModel(MemoryMap memoryMap, SystemClockModel systemClockModel)
            : base("Programmable Modulus", "")
        {
            this.SystemClockModel = systemClockModel;

            // A clock change recomputes only the output frequency; M, N and the bit fields keep
            // their values.
            this.SystemClockModel.SystemClockChanged +=
                new EventHandler(this._SystemClockModel_SystemClockChanged);

            _isEnabled = memoryMap.BitGroupDict["mod_enable"];

            this.BaseFtw = new BitFieldViewModel(new SelectableBitField("Base FTW", "",
                memoryMap.BitGroupDict["sweep_param_word_0"]));

            this.ModLimit = new BitFieldViewModel(new SelectableBitField("MOD Limit", "",
                memoryMap.BitGroupDict["sweep_param_word_1"]));

            this.ModStep = new BitFieldViewModel(new SelectableBitField("MOD Step", "",
                memoryMap.BitGroupDict["rising_delta_word"]));

            _isEnabled.DataChanged += (o, e) => this._NotifyIsEnabledChanged();
            this.BaseFtw.BitField.DataChanged += (o, e) => this._NotifyBitFieldChanged();
            this.ModLimit.BitField.DataChanged += (o, e) => this._NotifyBitFieldChanged();
            this.ModStep.BitField.DataChanged += (o, e) => this._NotifyBitFieldChanged();

            _fout = 0.0;
            _m = 0;
            _n = 0;
            // Setting GCF through its property also sets IsReducible to false, since 1 is not
            // greater than 1.
            this.GCF = 1;
            _isActive = false;
        }

        public event EventHandler IsEnabledChanged;

        public ICommand ReduceCommand
        {
            get
            {
                // Built on first use; the command can execute only while IsReducible is true, that
                // is, while M and N share a factor above 1.
                if (_reduceCommand == null)
                {
                    _reduceCommand = new DelegatedCommand(
                        param => { this.ReduceFactors(); },
                        param => { return (this.IsReducible == true); });
                }
                return _reduceCommand;
            }
        }

        public SystemClockModel SystemClockModel
        {
            get;
            private set;
        }

        public bool IsEnabled
        {
            get
            {
                return (bool)_isEnabled.Data;
            }
            set
            {
                _isEnabled.Data = value;
            }
        }

        public double OutputFrequency
        {
            get
            {
                return _fout;
            }
            set
            {
                // Order matters: M and N must be derived from the new frequency before the bit
                // fields are written from them.
                _fout = value;
                this._NotifyOutputFrequencyChanged();
                this._RefreshFactors();
                this._RefreshBitFields();
                this._RefreshGCF();
            }
        }

        public ulong M
        {
            get
            {
                return _m;
            }
            set
            {
                _m = value;
                this._NotifyMChanged();
                // Example: with a clock of 3500000000, M = 3 and N = 7000000000 give an output
                // frequency of 1.5.
                this._RefreshOutputFrequency();
                this._RefreshBitFields();
                this._RefreshGCF();
            }
        }

        public ulong N
        {
            get
            {
                return _n;
            }
            set
            {
                _n = value;
                this._NotifyNChanged();
                this._RefreshOutputFrequency();
                this._RefreshBitFields();
                this._RefreshGCF();
            }
        }

        public ulong GCF
        {
            get
            {
                return _gcf;
            }
            private set
            {
                _gcf = value;
                this.NotifyPropertyChanged("GCF");

                // A factor of 0 arises only when M and N are both 0, and it also leaves
                // IsReducible false.
                this.IsReducible = (_gcf > 1);
            }
        }

        public bool IsReducible
        {
            get
            {
                return _isReducible;
            }
            private set
            {
                _isReducible = value;
                this.NotifyPropertyChanged("IsReducible");
            }
        }

        public BitFieldViewModel BaseFtw
        {
            get;
            private set;
        }

        public BitFieldViewModel ModLimit
        {
            get;
            private set;
        }

        public BitFieldViewModel ModStep
        {
            get;
            private set;
        }

        public void ReduceFactors()
        {
            // Dividing both by the factor keeps the ratio, so the output frequency is unchanged
            // and not recomputed; for example, M = 4, N = 10 and GCF 2 give M = 2, N = 5.
            _m /= this.GCF;
            _n /= this.GCF;
            this._NotifyMChanged();
            this._NotifyNChanged();
            this._RefreshBitFields();
            this._RefreshGCF();
        }

        private void _SystemClockModel_SystemClockChanged(object sender, EventArgs e)
        {
            this._RefreshOutputFrequency();
        }

        private void _RefreshOutputFrequency()
        {
            _fout = _CalculateOutputFrequency(this.SystemClockModel.SystemClock, _m, _n);
            this._NotifyOutputFrequencyChanged();
        }

        private void _RefreshFactors()
        {
            _CalculateFactors(this.SystemClockModel.SystemClock, _fout, ref _m, ref _n);
            this._NotifyMChanged();
            this._NotifyNChanged();
            this._RefreshGCF();
        }

        private void _RefreshGCF()
        {
            this.GCF = _CalculateGcf(_m, _n);
        }

        private void _RefreshBitFields()
        {
            ulong ftw = 0;
            ulong modLimit = 0;
            ulong modStep = 0;

            // The frequency word is the integer part of M * 2^32 / N, the step is the remainder,
            // and the limit is N itself; for example, M = 1 and N = 3 give 1431655765 with
            // remainder 1.
            try
            {
                // Whole-number arithmetic keeps large M and N exact; N = 0 throws and leaves 0.
                ftw = (ulong)(((UInt128)_m << 32) / _n);
            }
            catch (Exception)
            {
            }

            try
            {
                modLimit = _n;
            }
            catch (Exception)
            {
            }

            try
            {
                modStep = (ulong)(((UInt128)_m << 32) % _n);
            }
            catch (Exception)
            {
            }

            // The flag is raised around the three writes so each field's DataChanged handler
            // leaves M and N alone, and it is cleared after the last write.
            _isActive = true;

            this.BaseFtw.BitField.Data = ftw;
            this.ModLimit.BitField.Data = modLimit;
            this.ModStep.BitField.Data = modStep;

            _isActive = false;
        }

        private void _RefreshAllFromBitFields()
        {
            ulong ftw = (ulong)this.BaseFtw.BitField.Data;
            ulong modLimit = (ulong)this.ModLimit.BitField.Data;
            ulong modStep = (ulong)this.ModStep.BitField.Data;
           
            // The limit field is N, and M is recovered by scaling the word by N / 2^32 and
            // rounding; for example, word 1431655765 with N = 3 gives 0.99999999977, which rounds
            // to M = 1. A limit of 0 gives M = 0 and a frequency of 0.
            _n = modLimit;
            _m = (ulong)Math.Round((double)ftw * _n / _BIT_SCALE, MidpointRounding.AwayFromZero);

            this._NotifyMChanged();
            this._NotifyNChanged();
            this._RefreshOutputFrequency();
            this._RefreshGCF();
        }

        private void _SetIsSelected(bool isSelected)
        {
            (this.BaseFtw.BitField as SelectableBitField).IsSelected = isSelected;
            (this.ModLimit.BitField as SelectableBitField).IsSelected = isSelected;
            (this.ModStep.BitField as SelectableBitField).IsSelected = isSelected;
        }

        private void _NotifyOutputFrequencyChanged()
        {
            this.NotifyPropertyChanged("OutputFrequency");
        }

        private void _NotifyMChanged()
        {
            this.NotifyPropertyChanged("M");
        }

        private void _NotifyNChanged()
        {
            this.NotifyPropertyChanged("N");
        }

        private void _NotifyIsEnabledChanged()
        {
            this.NotifyPropertyChanged("IsEnabled");

            // The event and the selection change are ordered in mirror image: on enable the event
            // fires before the fields are selected, and on disable it fires after they are
            // deselected.
            if (this.IsEnabled == true)
            {
                this.OnIsEnabledChanged(new EventArgs());

                this._SetIsSelected(true);
            }
            else
            {
                this._SetIsSelected(false);

                this.OnIsEnabledChanged(new EventArgs());
            }
        }

        private void _NotifyBitFieldChanged()
        {
            // Changes caused by this model's own writes are ignored; only outside edits of the
            // fields refresh M, N and the frequency.
            if (_isActive == false)
            {
                this._RefreshAllFromBitFields();
            }
        }

        protected virtual void OnIsEnabledChanged(EventArgs e)
        {
            // The delegate is copied before the null check so a handler removed in between cannot
            // cause a null call.
            var isEnabledChanged = this.IsEnabledChanged;

            if (isEnabledChanged != null)
            {
                isEnabledChanged(this, e);
            }
        }

        private static double _CalculateOutputFrequency(double fclk, ulong m, ulong n)
        {
            // Fout = Fclk * (M/N)
            if (n > 0)
            {
                // A zero N yields 0 instead of a division by zero.
                return fclk * m / n;
            }
            return 0.0;
        }

        private static void _CalculateFactors(double fclk, double fout, ref ulong m, ref ulong n)
        {
            // With no positive clock, M and N are left unchanged.
            if (fclk > 0.0)
            {
                // Normalize the decimal places between Fout and Fclk.
                int decFout = _GetDecimalPosition(fout);
                int decFclk = _GetDecimalPosition(fclk);
                // Both values are scaled by 10 to the larger count of decimal places so they
                // become whole numbers. For example, Fout 1.5 and Fclk 3500000000 give a scale of
                // 10, so M = 15 and N = 35000000000, which reduce by 5 to M = 3 and N =
                // 7000000000.
                double decNorm = Math.Pow(10, Math.Max(decFout, decFclk));
                // Fewer places where the scaled frequencies would pass the ulong range.
                while (decNorm > 1 && Math.Max(fout, fclk) * decNorm >= ulong.MaxValue)
                {
                    decNorm /= 10;
                }

                m = (ulong)Math.Round((fout * decNorm), MidpointRounding.AwayFromZero);
                n = (ulong)Math.Round((fclk * decNorm), MidpointRounding.AwayFromZero);

                // Reduce M and N using greatest common factor.
                ulong g = _CalculateGcf(m, n);
                m = m / g;
                n = n / g;
            }
        }

        private static int _GetDecimalPosition(double value)
        {
            string ds = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            // "R" gives a round-trip string, and the separator comes from the same current culture
            // that ToString uses; the characters after it are counted, so 1.25 gives 2, and a
            // value with no separator gives 0.
            string input = value.ToString("R");
            int index = input.IndexOf(ds);

            if (index != -1)
            {
                index = input.Length - (index + 1);
            }
            else
            {
                index = 0;
            }

            return index;
        }

        /// <summary>
        ///     Determines the greatest common factor of two values.
        /// </summary>
        /// <param name="a">Initial value.</param>
        /// <param name="b">Final value.</param>
        /// <returns>Greatest common factor.</returns>
        /// <remarks>
        ///     Based off of the Modified Euclidean Algorithm for determining
        ///     greatest common factor.
        /// </remarks>
        private static ulong _CalculateGcf(ulong a, ulong b)
        {
            // Swap so that a is not less than b
            if (a < b)
            {
                ulong temp = b;
                b = a;
                a = temp;
            }

            // Euclid's method replaces (a, b) by (b, a mod b) until b is 0. For example,
            // (35000000000, 15) becomes (15, 5), then (5, 0), giving 5. If one input is 0 the
            // other is returned, and (0, 0) gives 0.
            while (b > 0)
            {
                ulong r = b;

                b = a % b;

                a = r;
            }

            return a;
        }

    }
}
