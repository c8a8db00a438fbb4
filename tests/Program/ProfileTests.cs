/*
 * Checks how the profile model picks one of the chip's profiles from the PS pins and where that
 * profile's frequency, phase and amplitude land in the register map. It also checks when each of
 * these parameters counts as in force, which stops being true while the digital ramp or the
 * modulus drives it instead.
 */
using System.Collections.Generic;

using AD9914.Models;
using AD9914.Models.FloatDec;
using AD9914.ViewModels;

using Xunit;

namespace AD9914.Tests.Program
{
    public class ProfileTests
    {
        [Fact]
        public void PsPinsPickTheProfileWhoseWordsAreSet()
        {
            AD9914ViewModel chip = Start.Program().AD9914;
            ProfileModeModel profiles = chip.ProfileModeModel;
            List<string> changed = new List<string>();
            profiles.PropertyChanged += (o, e) => changed.Add(e.PropertyName);

            chip.PinControlViewModel.IsPs0Enabled = true;
            chip.PinControlViewModel.IsPs1Enabled = true;
            // PS0 and PS1 high make binary 11, which is profile 3.
            Assert.Equal(3, profiles.Profile);
            Assert.Contains("Frequency", changed);

            profiles.Frequency.Value = 100;
            profiles.Phase.Value = 90;
            profiles.Amplitude.Value = 0.5;
            // At the 2500 MHz default clock, 100 MHz is 0.04 of 2^32, which is 171798691.84. It is
            // written as 0x0A3D70A4 into 0x11, the frequency word of profile 3.
            Assert.Equal(0x0A3D70A4, (int)ControllerTests.Register(chip, 0x11).Data);
            // The upper half holds amplitude 0.5 as 0x800 on a 12-bit scale, and the lower half
            // holds phase 90 degrees as 0x4000, a quarter of 2^16.
            Assert.Equal(0x08004000, (int)ControllerTests.Register(chip, 0x12).Data);
            Assert.Equal(100, profiles.Frequency.Value, 3);

            profiles.Profile = 0;
            Assert.False(chip.PinControlViewModel.IsPs1Enabled);
            // Amplitude 2 is above full scale, so the value is held at 0xFFF. Profile 0 keeps its
            // amplitude word in 0x0C.
            profiles.Amplitude.Value = 2;
            Assert.Equal(0xFFF, (int)profiles.Amplitude.DecValue);
            Assert.Equal(0x0FFF0000, (int)ControllerTests.Register(chip, 0x0C).Data);
        }

        [Fact]
        public void ParametersDrivenByTheRampOrTheModulusAreNotInForce()
        {
            AD9914ViewModel chip = Start.Program().AD9914;
            ProfileModeModel profiles = chip.ProfileModeModel;
            DigitalRampModel ramp = chip.DigitalRampModel;
            ramp.IsDrgEnabled = false;
            chip.ModulusModel.IsEnabled = false;
            Assert.True(profiles.IsFrequencyInForce && profiles.IsPhaseInForce && profiles.IsAmplitudeInForce);

            List<string> changed = new List<string>();
            profiles.PropertyChanged += (o, e) => changed.Add(e.PropertyName);
            ramp.DrgMode = (int)RampMode.PHASE;
            Assert.True(profiles.IsPhaseInForce);
            ramp.IsDrgEnabled = true;
            Assert.Contains("IsPhaseInForce", changed);
            // Only the parameter matching the ramp destination leaves force, and only once the
            // ramp is enabled.
            Assert.False(profiles.IsPhaseInForce);
            Assert.True(profiles.IsFrequencyInForce && profiles.IsAmplitudeInForce);

            ramp.DrgMode = (int)RampMode.AMPLITUDE;
            Assert.False(profiles.IsAmplitudeInForce);
            Assert.True(profiles.IsPhaseInForce);
            ramp.DrgMode = (int)RampMode.FREQUENCY;
            Assert.False(profiles.IsFrequencyInForce);

            ramp.IsDrgEnabled = false;
            chip.ModulusModel.IsEnabled = true;
            // The modulus alone, with the ramp off, takes the frequency out of force.
            Assert.False(profiles.IsFrequencyInForce);
            chip.ModulusModel.IsEnabled = false;
            ramp.IsDrgEnabled = false;
            Assert.True(profiles.IsFrequencyInForce);
        }
    }
}
