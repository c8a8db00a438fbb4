/*
 * Presents the eight single-tone profiles through the one selected by the PS pin group. Each
 * profile has a frequency, phase and amplitude model over its own bit groups, and Frequency, Phase
 * and Amplitude index those arrays with Profile. A PS change renotifies all three, while changes
 * to the ramp's enable or destination and to the modulus renotify the in-force flags. Only the
 * frequency models scale with the clock, so SystemClockModel must be set before their values mean
 * anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AD9914.Models.FloatDec;
using AD9914.Registers;

using DortaTor.Common.BitFields;
using DortaTor.Hardware.Ports;

namespace AD9914.Models
{
    /// <summary>
    /// The eight single-tone profiles. The PS pins pick the active profile, whose frequency, phase
    /// and amplitude are shown; a parameter is in force unless the digital ramp drives it, or, for
    /// the frequency, the programmable modulus.
    /// </summary>
    public class ProfileModeModel : ModelBase
    {
        /// <summary>
        /// One entry per profile in each of the three arrays and in ProfileValues.
        /// </summary>
        private const int _PROFILE_COUNT = 8;

        private IBitField _profileSelect;
        private FrequencyModel[] _frequencies;
        private PhaseModel[] _phases;
        private AmplitudeModel[] _amplitudes;
        private SystemClockModel _systemClockModel;
        private DigitalRampModel _digitalRamp;
        private ModulusModel _modulus;

        public ProfileModeModel(MemoryMap memoryMap, Dictionary<string, PinGroup> pinGroups, DigitalRampModel digitalRamp, ModulusModel modulus)
            : base("Single Tone Profiles", "")
        {
            _digitalRamp = digitalRamp;
            _modulus = modulus;
            // The profile comes from a pin group, not a register, so setting Profile writes pin
            // data.
            _profileSelect = pinGroups["PS"];

            IEnumerable<int> profiles = Enumerable.Range(0, _PROFILE_COUNT);
            // Tuning words are 32 bits, phase 16 bits and amplitude 12 bits, each starting at bit
            // 0 of its own group.
            _frequencies = profiles.Select(p => new FrequencyModel(memoryMap.BitGroupDict[String.Format("profile_{0}_ftw", p)], 32)).ToArray();
            _phases = profiles.Select(p => new PhaseModel(memoryMap.BitGroupDict[String.Format("profile_{0}_phase", p)], 16, 0)).ToArray();
            _amplitudes = profiles.Select(p => new AmplitudeModel(memoryMap.BitGroupDict[String.Format("profile_{0}_amp", p)], "", 12, 0)).ToArray();

            // The three getters index by Profile, so a PS change means each of them now returns a
            // different model.
            _profileSelect.DataChanged += (o, e) => _NotifyProfileChanged();
            _digitalRamp.IsDrgEnabledChanged += (o, e) => _NotifyInForceChanged();
            _digitalRamp.DrgModeChanged += (o, e) => _NotifyInForceChanged();
            _modulus.IsEnabledChanged += (o, e) => _NotifyInForceChanged();
        }

        /// <summary>
        /// Only frequency models take the clock; phase and amplitude do not scale with it.
        /// </summary>
        public SystemClockModel SystemClockModel
        {
            get { return _systemClockModel; }
            set
            {
                _systemClockModel = value;
                foreach (FrequencyModel frequency in _frequencies)
                {
                    frequency.SystemClockModel = value;
                }
            }
        }

        public int Profile
        {
            get { return (int)_profileSelect.Data; }
            set { _profileSelect.Data = value; }
        }

        public IEnumerable<int> ProfileValues
        {
            get { return Enumerable.Range(0, _PROFILE_COUNT); }
        }

        public FrequencyModel Frequency
        {
            // For example, with Profile 5 this returns the model over "profile_5_ftw".
            get { return _frequencies[Profile]; }
        }

        public PhaseModel Phase
        {
            get { return _phases[Profile]; }
        }

        public AmplitudeModel Amplitude
        {
            get { return _amplitudes[Profile]; }
        }

        public bool IsFrequencyInForce
        {
            // The frequency is in force only when the ramp does not drive it and the programmable
            // modulus is off.
            get { return !_IsRampDestination(RampMode.FREQUENCY) && !_modulus.IsEnabled; }
        }

        public bool IsPhaseInForce
        {
            get { return !_IsRampDestination(RampMode.PHASE); }
        }

        public bool IsAmplitudeInForce
        {
            get { return !_IsRampDestination(RampMode.AMPLITUDE); }
        }

        /// <summary>
        /// Destination codes above AMPLITUDE also ramp the amplitude, as DigitalRampModel reads
        /// them.
        /// </summary>
        private bool _IsRampDestination(RampMode mode)
        {
            // For example, DrgMode 3 becomes min(3, 2) = 2, AMPLITUDE, so the amplitude is then
            // reported as not in force.
            RampMode destination = (RampMode)Math.Min(_digitalRamp.DrgMode, (int)RampMode.AMPLITUDE);
            return _digitalRamp.IsDrgEnabled && (destination == mode);
        }

        private void _NotifyProfileChanged()
        {
            NotifyPropertyChanged("Profile");
            NotifyPropertyChanged("Frequency");
            NotifyPropertyChanged("Phase");
            NotifyPropertyChanged("Amplitude");
        }

        private void _NotifyInForceChanged()
        {
            NotifyPropertyChanged("IsFrequencyInForce");
            NotifyPropertyChanged("IsPhaseInForce");
            NotifyPropertyChanged("IsAmplitudeInForce");
        }
    }
}
