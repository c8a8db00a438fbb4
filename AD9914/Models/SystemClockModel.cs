/*
 * Derives the system clock from the external clock and, when a PllModel is attached with its PLL
 * on, the PLL multiplier. Setting ExternalClock or PllModel, or a change of the PLL's enable or
 * multiplier, recomputes the clock. Only a real change notifies SystemClock, raises
 * SystemClockChanged for the clocked value models and sets the controller's IsSystemClockChanged
 * flag.
 */
using System;
using System.ComponentModel;

using AD9914.Registers;
using AD9914.ViewModels;

namespace AD9914.Models
{
    /// <summary>
    /// The external reference clock and the system clock it gives: the external clock times the
    /// PLL multiplier while the PLL is on, the external clock itself otherwise. Clocks are in MHz.
    /// </summary>
    public class SystemClockModel : ModelBase
    {
        /// <summary>
        /// In MHz; the system clock equals it until a PLL model with its PLL on is attached.
        /// </summary>
        private const double _DEFAULT_EXTERNAL_CLOCK = 2500d;

        private double _externalClock;
        private double _systemClock;
        private PllModel _pllModel;
        private ControllerViewModel _controller;

        public SystemClockModel(MemoryMap memoryMap, ControllerViewModel controller)
            : base("System Clock", "")
        {
            _controller = controller;
            _externalClock = _DEFAULT_EXTERNAL_CLOCK;
            _systemClock = _externalClock;
        }

        public event EventHandler SystemClockChanged;

        /// <summary>
        /// Unsubscribes from the old model first so it can no longer change this clock.
        /// </summary>
        public PllModel PllModel
        {
            get { return _pllModel; }
            set
            {
                if (_pllModel != null)
                {
                    _pllModel.PropertyChanged -= _PllModel_PropertyChanged;
                }
                _pllModel = value;
                if (_pllModel != null)
                {
                    _pllModel.PropertyChanged += _PllModel_PropertyChanged;
                }
                // A newly attached PLL may already be on with a multiplier, so the clock is
                // recomputed at once.
                _RefreshSystemClock();
            }
        }

        public double ExternalClock
        {
            get { return _externalClock; }
            set
            {
                _externalClock = value;
                NotifyPropertyChanged("ExternalClock");
                _RefreshSystemClock();
            }
        }

        public double SystemClock
        {
            get { return _systemClock; }
        }

        protected virtual void OnSystemClockChanged(EventArgs e)
        {
            if (SystemClockChanged != null)
            {
                SystemClockChanged(this, e);
            }
        }

        private void _PllModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other PLL properties, such as IsLockDetect, do not affect the clock and are ignored.
            if ((e.PropertyName == "IsPllEnabled") || (e.PropertyName == "Multiplier"))
            {
                _RefreshSystemClock();
            }
        }

        /// <summary>
        /// A new system clock asks for a DAC calibration through the controller's flag.
        /// </summary>
        private void _RefreshSystemClock()
        {
            // For example, an external clock of 100 with the PLL on and a multiplier of 25 gives
            // 2500; with the PLL off it gives 100.
            double systemClock = ((_pllModel != null) && _pllModel.IsPllEnabled) ? _externalClock * _pllModel.Multiplier : _externalClock;

            // An unchanged value raises nothing and leaves the controller's flag untouched.
            if (systemClock != _systemClock)
            {
                _systemClock = systemClock;
                NotifyPropertyChanged("SystemClock");
                OnSystemClockChanged(new EventArgs());
                _controller.IsSystemClockChanged = true;
            }
        }
    }
}
