/*
 * Models the digital ramp generator: its control bits, three ramp pins, and three sweep models for
 * frequency, phase and amplitude that share the same start, end and step-size register words. Each
 * sweep wraps those shared words in its own SelectableBitField. IsSelected stays true only on the
 * four wrappers of the sweep chosen by DrgMode, and only while DRG is allowed. The allowance
 * follows the modulus model, whose IsEnabledChanged event toggles IsDrgAllowed, which then
 * reapplies the selection. Bit-field DataChanged events become property-change notifications, and
 * the enable and mode fields also raise their own events.
 */
namespace AD9914.Models {
    using AD9914.BitFields;
    using AD9914.Models.FloatDec;
    using AD9914.Registers;
    using DortaTor.Common.BitFields;
    using DortaTor.Hardware.Ports;
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    public class DigitalRampModel : ModelBase {
        public event EventHandler IsDrgEnabledChanged;
        public event EventHandler DrgModeChanged;

        private IBitField _isDrgEnabled;
        private IBitField _freqJumpEnable;
        private IBitField _autoClrDigRampAccum;
        private IBitField _clrDigRampAccum;
        private IBitField _loadSrrAtIoUpdate;
        private IBitField _noDwellHi;
        private IBitField _noDwellLo;
        private IBitField _drgOverOutputEnable;
        private IBitField _drgMode;
        private IBitField _rampDirection;
        private IBitField _rampPaused;
        private IBitField _rampFinished;

        private bool _isDrgAllowed;
        private bool _isFreqSelected;

        private SweepModel _selectedSweepModel;
        private SweepModel _sweepFreq;
        private SweepModel _sweepPhase;
        private SweepModel _sweepAmp;
        private TimeModel _risingStepInterval;
        private TimeModel _fallingStepInterval;
        private FrequencyModel _freqJumpBegin;
        private FrequencyModel _freqJumpEnd;
        private SystemClockModel _systemClockModel;

        public DigitalRampModel(MemoryMap memoryMap, Dictionary<string, PinGroup> pinGroups, ModulusModel modulusModel)
            : base("Digital Ramp Generator", "") {
            // Sweep bit fields.
            IBitField freqStartWord = memoryMap.BitGroupDict["sweep_param_word_0"];
            // The phase and amplitude start words are looked up under the same key as frequency,
            // so all three refer to one register word. The end words below follow the same
            // pattern.
            IBitField phaseStartWord = memoryMap.BitGroupDict["sweep_param_word_0"];
            IBitField ampStartWord = memoryMap.BitGroupDict["sweep_param_word_0"];
            IBitField freqEndWord = memoryMap.BitGroupDict["sweep_param_word_1"];
            IBitField phaseEndWord = memoryMap.BitGroupDict["sweep_param_word_1"];
            IBitField ampEndWord = memoryMap.BitGroupDict["sweep_param_word_1"];

            // Each sweep gets its own SelectableBitField over the shared word, so the three value
            // models can exist side by side while _SetSweepSelect marks which set is selected.
            IBitField sweepFreqStart = new SelectableBitField("Sweep Frequency 0", "", freqStartWord);
            IBitField sweepPhaseStart = new SelectableBitField("Sweep Phase 0", "", phaseStartWord);
            IBitField sweepAmpStart = new SelectableBitField("Sweep Amplitude 0", "", ampStartWord);
            IBitField sweepFreqEnd = new SelectableBitField("Sweep Frequency 1", "", freqEndWord);
            IBitField sweepPhaseEnd = new SelectableBitField("Sweep Phase 1", "", phaseEndWord);
            IBitField sweepAmpEnd = new SelectableBitField("Sweep Amplitude 1", "", ampEndWord);

            // Shared bit field
            IBitField risingDeltaWord = memoryMap.BitGroupDict["rising_delta_word"];
            // The step-size words follow the same pattern: one delta word per direction, with
            // three wrappers over it, one for each sweep kind.
            IBitField risingStepFreq = new SelectableBitField("Rising Step Size", "", risingDeltaWord);
            IBitField risingStepPhase = new SelectableBitField("Rising Step Size", "", risingDeltaWord);
            IBitField risingStepAmp = new SelectableBitField("Rising Step Size", "", risingDeltaWord);
            // The ramp-rate word is not wrapped; the interval model uses it directly and it is not
            // tied to a sweep kind.
            IBitField risingRampRate = memoryMap.BitGroupDict["rising_ramp_rate_word"];

            IBitField fallingDeltaWord = memoryMap.BitGroupDict["falling_delta_word"];
            IBitField fallingStepFreq = new SelectableBitField("Falling Step Size", "", fallingDeltaWord);
            IBitField fallingStepPhase = new SelectableBitField("Falling Step Size", "", fallingDeltaWord);
            IBitField fallingStepAmp = new SelectableBitField("Falling Step Size", "", fallingDeltaWord);
            IBitField fallingRampRate = memoryMap.BitGroupDict["falling_ramp_rate_word"];

            // The second argument is 32 for frequency, 16 for phase and 12 for amplitude, in both
            // the step models here and the endpoint models below, so each kind uses one consistent
            // setting.
            FrequencyModel stepSizeRisingFreq = new FrequencyModel(risingStepFreq, 32);
            FrequencyModel stepSizeFallingFreq = new FrequencyModel(fallingStepFreq, 32);
            PhaseModel stepSizeRisingPhase = new PhaseModel(risingStepPhase, 16, 0);
            PhaseModel stepSizeFallingPhase = new PhaseModel(fallingStepPhase, 16, 0);
            AmplitudeModel stepSizeRisingAmp = new AmplitudeModel(risingStepAmp, "V", 12, 0);
            AmplitudeModel stepSizeFallingAmp = new AmplitudeModel(fallingStepAmp, "V", 12, 0);

            ModulusModel = modulusModel;
            // The handler is subscribed before IsDrgAllowed is first set, so later modulus toggles
            // update the allowance. Construction itself only copies the current modulus state and
            // does not force IsDrgEnabled.
            ModulusModel.IsEnabledChanged += _ModulusModel_IsEnabledChanged;

            _sweepFreq = new SweepModel(
                new FrequencyModel(sweepFreqStart, 32),
                new FrequencyModel(sweepFreqEnd, 32),
                stepSizeRisingFreq,
                stepSizeFallingFreq);

            _sweepPhase = new SweepModel(
                new PhaseModel(sweepPhaseStart, 16, 0),
                new PhaseModel(sweepPhaseEnd, 16, 0),
                stepSizeRisingPhase,
                stepSizeFallingPhase);

            _sweepAmp = new SweepModel(
                new AmplitudeModel(sweepAmpStart, "V", 12, 0),
                new AmplitudeModel(sweepAmpEnd, "V", 12, 0),
                stepSizeRisingAmp,
                stepSizeFallingAmp);

            _risingStepInterval = new TimeModel(risingRampRate,
                16, 0, 0, 1);
            _fallingStepInterval = new TimeModel(fallingRampRate,
                16, 0, 0, 1);
            _freqJumpBegin = new FrequencyModel(memoryMap.BitGroupDict["freq_jump_point"], 32);
            _freqJumpEnd = new FrequencyModel(memoryMap.BitGroupDict["freq_jump_amount"], 32);

            _isDrgEnabled = memoryMap.BitGroupDict["lin_sweep_enable"];
            _freqJumpEnable = memoryMap.BitGroupDict["freq_jump_enable"];
            _autoClrDigRampAccum = memoryMap.BitGroupDict["auto_clr_freq_acc"];
            _clrDigRampAccum = memoryMap.BitGroupDict["clr_freq_acc"];
            _loadSrrAtIoUpdate = memoryMap.BitGroupDict["load_srr_ioupdate"];
            _noDwellHi = memoryMap.BitGroupDict["lin_sweep_no_dw_hi"];
            _noDwellLo = memoryMap.BitGroupDict["lin_sweep_no_dw_lo"];
            _drgOverOutputEnable = memoryMap.BitGroupDict["lin_sweep_oo_enable"];
            _drgMode = memoryMap.BitGroupDict["lin_sweep_dest"];

            // The ramp direction, pause and finished signals come from pin groups rather than
            // memory-map registers, but they are used through the same IBitField interface.
            _rampDirection = pinGroups["LSCTL"];
            _rampPaused = pinGroups["LSHOLD"];
            _rampFinished = pinGroups["SWPOVR"];

            // The enable and mode fields route through helpers that both notify the property and
            // raise a dedicated event; the other fields only notify.
            _isDrgEnabled.DataChanged += delegate { _NotifyIsDrgEnabledChanged(); };
            _freqJumpEnable.DataChanged += delegate { NotifyPropertyChanged("FreqJumpEnable"); };
            _autoClrDigRampAccum.DataChanged += delegate { NotifyPropertyChanged("AutoClrDigRampAccum"); };
            _clrDigRampAccum.DataChanged += delegate { NotifyPropertyChanged("ClrDigRampAccum"); };
            _loadSrrAtIoUpdate.DataChanged += delegate { NotifyPropertyChanged("LoadSrrAtIoUpdate"); };
            _noDwellHi.DataChanged += delegate { NotifyPropertyChanged("NoDwellHi"); };
            _noDwellLo.DataChanged += delegate { NotifyPropertyChanged("NoDwellLo"); };
            _drgOverOutputEnable.DataChanged += delegate { NotifyPropertyChanged("DrgOverOutputEnable"); };
            _drgMode.DataChanged += delegate { _NotifyDrgModeChanged(); };
            _rampDirection.DataChanged += delegate { NotifyPropertyChanged("RampDirection"); };
            _rampPaused.DataChanged += delegate { NotifyPropertyChanged("RampPaused"); };
            _rampFinished.DataChanged += delegate { NotifyPropertyChanged("RampFinished"); };

            // No sweep is selected yet, so this setter's call to _SetSweepSelect does nothing. The
            // DrgMode assignment that follows picks the frequency sweep and selects its four
            // fields if DRG is allowed.
            IsDrgAllowed = !ModulusModel.IsEnabled;
            DrgMode = (int)RampMode.FREQUENCY;
        }

        public ModulusModel ModulusModel { get; private set; }

        public bool IsDrgAllowed {
            get {
                return _isDrgAllowed;
            }
            // The setter is private, so only the constructor and the modulus handler change it.
            // Reapplying the selection afterwards clears the current sweep's IsSelected when the
            // value is false and restores it when true.
            private set {
                _isDrgAllowed = value;
                NotifyPropertyChanged("IsDrgAllowed");

                _SetSweepSelect(true);
            }
        }

        public bool IsDrgEnabled {
            get { return (bool)_isDrgEnabled.Data; }
            set {
                // No notification is raised here. It arrives through the DataChanged handler wired
                // in the constructor, which also raises IsDrgEnabledChanged.
                _isDrgEnabled.Data = value;
            }
        }

        public bool FreqJumpEnable {
            get { return (bool)_freqJumpEnable.Data; }
            set { _freqJumpEnable.Data = value; }
        }

        public bool AutoClrDigRampAccum {
            get { return (bool)_autoClrDigRampAccum.Data; }
            set { _autoClrDigRampAccum.Data = value; }
        }

        public bool ClrDigRampAccum {
            get { return (bool)_clrDigRampAccum.Data; }
            set { _clrDigRampAccum.Data = value; }
        }

        public bool LoadSrrAtIoUpdate {
            get { return (bool)_loadSrrAtIoUpdate.Data; }
            set { _loadSrrAtIoUpdate.Data = value; }
        }

        public bool NoDwellHi {
            get { return (bool)_noDwellHi.Data; }
            set { _noDwellHi.Data = value; }
        }

        public bool NoDwellLo {
            get { return (bool)_noDwellLo.Data; }
            set { _noDwellLo.Data = value; }
        }

        public bool DrgOverOutputEnable {
            get { return (bool)_drgOverOutputEnable.Data; }
            set { _drgOverOutputEnable.Data = value; }
        }

        public int DrgMode {
            get {
                return (int)_drgMode.Data;
            }
            set {
                // Any value other than FREQUENCY or PHASE falls to the default branch and selects
                // the amplitude sweep, while the raw value is still written to the field below.
                switch ((RampMode)value) {
                    case RampMode.FREQUENCY:
                        SelectedSweepModel = _sweepFreq;
                        IsFreqSelected = true;
                        break;
                    case RampMode.PHASE:
                        SelectedSweepModel = _sweepPhase;
                        IsFreqSelected = false;
                        break;
                    default:
                        SelectedSweepModel = _sweepAmp;
                        IsFreqSelected = false;
                        break;
                }

                // The selection is switched before the field is written, so any handler triggered
                // by this write already sees the new SelectedSweepModel.
                _drgMode.Data = value;
            }
        }

        public int RampDirection {
            get { return (int)_rampDirection.Data; }
            set { _rampDirection.Data = value; }
        }

        public bool RampPaused {
            get { return (bool)_rampPaused.Data; }
            set { _rampPaused.Data = value; }
        }

        public bool RampFinished {
            get { return (bool)_rampFinished.Data; }
            set { _rampFinished.Data = value; }
        }

        public SweepModel SelectedSweepModel {
            get {
                return _selectedSweepModel;
            }
            set {
                // The old sweep's four fields are deselected first; then the new sweep's fields
                // are selected, but only when DRG is allowed. For example, switching from
                // frequency to phase with DRG allowed leaves the frequency wrappers false and the
                // phase wrappers true. With DRG disallowed, both sets end up false.
                _SetSweepSelect(false);
                _selectedSweepModel = value;
                _SetSweepSelect(true);
                
                NotifyPropertyChanged("SelectedSweepModel");
            }
        }

        public SweepModel SweepFreq {
            get {
                return _sweepFreq;
            }
            set {
                // Replacing a sweep here only swaps the reference and notifies; it does not change
                // SelectedSweepModel or redo the selection or clock wiring.
                _sweepFreq = value;
                NotifyPropertyChanged("SweepFreq");
            }
        }

        public SweepModel SweepPhase {
            get {
                return _sweepPhase;
            }
            set {
                _sweepPhase = value;
                NotifyPropertyChanged("SweepPhase");
            }
        }

        public SweepModel SweepAmp {
            get {
                return _sweepAmp;
            }
            set {
                _sweepAmp = value;
                NotifyPropertyChanged("SweepAmp");
            }
        }

        public TimeModel RisingStepInterval {
            get {
                return _risingStepInterval;
            }
            set {
                _risingStepInterval = value;
                NotifyPropertyChanged("RisingStepInterval");
            }
        }

        public TimeModel FallingStepInterval {
            get {
                return _fallingStepInterval;
            }
            set {
                _fallingStepInterval = value;
                NotifyPropertyChanged("FallingStepInterval");
            }
        }

        public FrequencyModel FreqJumpBegin {
            get {
                return _freqJumpBegin;
            }
            set {
                _freqJumpBegin = value;
                NotifyPropertyChanged("FreqJumpBegin");
            }
        }

        public FrequencyModel FreqJumpEnd {
            get {
                return _freqJumpEnd;
            }
            set {
                _freqJumpEnd = value;
                NotifyPropertyChanged("FreqJumpEnd");
            }
        }

        public bool IsFreqSelected {
            get {
                return _isFreqSelected;
            }
            set {
                _isFreqSelected = value;
                NotifyPropertyChanged("IsFreqSelected");
            }
        }

        /// <summary>
        /// Kept out of XML serialization. Setting it passes the clock to the four frequency sweep
        /// models, both step intervals and both jump points, but not to the phase or amplitude
        /// sweeps.
        /// </summary>
        [XmlIgnore]
        public SystemClockModel SystemClockModel {
            get {
                return _systemClockModel;
            }
            set {
                _systemClockModel = value;

                ((FrequencyModel)_sweepFreq.SweepBegin).SystemClockModel = value;
                ((FrequencyModel)_sweepFreq.SweepEnd).SystemClockModel = value;
                ((FrequencyModel)_sweepFreq.RisingStepSize).SystemClockModel = value;
                ((FrequencyModel)_sweepFreq.FallingStepSize).SystemClockModel = value;
                _risingStepInterval.SystemClockModel = value;
                _fallingStepInterval.SystemClockModel = value;
                _freqJumpBegin.SystemClockModel = value;
                _freqJumpEnd.SystemClockModel = value;
            }
        }

        // When modulus is enabled, DRG is not allowed and must be enabled
        private void _ModulusModel_IsEnabledChanged(object sender, EventArgs e) {
            // Disabling modulus only restores the allowance; IsDrgEnabled keeps whatever value it
            // had, including the true forced here.
            if (ModulusModel.IsEnabled) {
                IsDrgAllowed = false;
                IsDrgEnabled = true;
            } else {
                IsDrgAllowed = true;
            }
        }

        /// <summary>
        /// Applies isSelected to the current sweep, combined by AND with IsDrgAllowed, so a
        /// disallowed DRG never leaves a sweep marked selected. A null selection, as during
        /// construction, is skipped.
        /// </summary>
        private void _SetSweepSelect(bool isSelected) {
            if (_selectedSweepModel != null) {
                _SetSweepSelect(_selectedSweepModel, isSelected && IsDrgAllowed);
            }
        }

        /// <summary>
        /// Relies on all four bit fields being SelectableBitField, as every sweep built in the
        /// constructor provides.
        /// </summary>
        private void _SetSweepSelect(SweepModel sweepModel, bool isSelected) {
            (sweepModel.SweepBegin.BitField as SelectableBitField).IsSelected = isSelected;
            (sweepModel.SweepEnd.BitField as SelectableBitField).IsSelected = isSelected;
            (sweepModel.RisingStepSize.BitField as SelectableBitField).IsSelected = isSelected;
            (sweepModel.FallingStepSize.BitField as SelectableBitField).IsSelected = isSelected;
        }

        private void _NotifyIsDrgEnabledChanged() {
            NotifyPropertyChanged("IsDrgEnabled");
            this.OnIsDrgEnabledChanged(new EventArgs());
        }

        private void _NotifyDrgModeChanged() {
            NotifyPropertyChanged("DrgMode");
            this.OnDrgModeChanged(new EventArgs());
        }

        /// <summary>
        /// This method is protected virtual so subclasses can extend how the event is raised. The
        /// null check skips the call when nobody has subscribed.
        /// </summary>
        protected virtual void OnIsDrgEnabledChanged(EventArgs e) {
            if (IsDrgEnabledChanged != null) {
                IsDrgEnabledChanged(this, e);
            }
        }

        protected virtual void OnDrgModeChanged(EventArgs e) {
            if (DrgModeChanged != null) {
                DrgModeChanged(this, e);
            }
        }
    }
}
