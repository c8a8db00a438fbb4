/*
 * Checks the digital ramp and the modulus through the register words they write. Each ramp
 * destination keeps its own begin, end and step values and writes them into 0x04-0x07 when
 * selected, while step intervals and jump limits go into 0x08-0x0A and ramp pins land on board
 * ports. The modulus tests follow an output frequency through M/N and the base, limit and step
 * words. They also show that enabling the modulus takes over the ramp words and disabling it puts
 * them back.
 */
using AD9914.Models;
using AD9914.Models.FloatDec;
using AD9914.ViewModels;

using DortaTor.Dds.Hardware.Imports;

using Xunit;

namespace AD9914.Tests.Program
{
    public class RampAndModulusTests
    {
        /// <summary>
        /// This is shorthand used by the assertions below for the whole data word of one register.
        /// </summary>
        private static int Word(AD9914ViewModel chip, int address)
        {
            return (int)ControllerTests.Register(chip, address).Data;
        }

        [Fact]
        public void EachRampDestinationKeepsItsOwnWords()
        {
            AD9914ViewModel chip = Start.Program().AD9914;
            DigitalRampModel ramp = chip.DigitalRampModel;
            Assert.True(ramp.IsDrgAllowed);
            ramp.DrgMode = (int)RampMode.FREQUENCY;
            Assert.True(ramp.IsFreqSelected);

            ramp.SelectedSweepModel.SweepBegin.Value = 100;
            ramp.SelectedSweepModel.SweepEnd.Value = 200;
            ramp.SelectedSweepModel.RisingStepSize.DecValue = 10;
            ramp.SelectedSweepModel.FallingStepSize.DecValue = 20;
            Assert.Equal("MHz", ramp.SweepFreq.SweepBegin.Units);
            // A begin of 100 MHz over the 2500 MHz clock is 0.04 of 2^32, which is 0x0A3D70A4, and
            // an end of 200 MHz is twice that, 0x147AE148. The step sizes are given as raw words
            // and go out unchanged.
            Assert.Equal(0x0A3D70A4, Word(chip, 0x04));
            Assert.Equal(0x147AE148, Word(chip, 0x05));
            Assert.Equal(10, Word(chip, 0x06));
            Assert.Equal(20, Word(chip, 0x07));

            ramp.DrgMode = (int)RampMode.PHASE;
            Assert.Same(ramp.SweepPhase, ramp.SelectedSweepModel);
            Assert.False(ramp.IsFreqSelected);
            // Bits 21:20 of 0x01 pick the ramp destination, and phase is 1.
            Assert.Equal(1, (int)ControllerTests.Register(chip, 0x01).Data[21, 20]);
            ramp.SweepPhase.SweepEnd.Value = 90;
            ramp.SweepPhase.RisingStepSize.DecValue = 3;
            // An end of 90 degrees is a quarter of 2^16, which is 0x4000.
            Assert.Equal(0x4000, Word(chip, 0x05));
            Assert.Equal(3, Word(chip, 0x06));
            Assert.Equal(0, (int)ramp.SweepPhase.SweepBegin.DecValue);
            // The phase ramp's own begin of 0 replaces the frequency begin in 0x04.
            Assert.Equal(0, Word(chip, 0x04));

            // Switching back writes the frequency ramp's own values.
            ramp.DrgMode = (int)RampMode.FREQUENCY;
            Assert.Equal(0x0A3D70A4, Word(chip, 0x04));
            Assert.Equal(0x147AE148, Word(chip, 0x05));
            Assert.Equal(10, Word(chip, 0x06));
            Assert.Equal(90, ramp.SweepPhase.SweepEnd.Value, 6);

            ramp.DrgMode = (int)RampMode.AMPLITUDE;
            Assert.Same(ramp.SweepAmp, ramp.SelectedSweepModel);
            ramp.SweepAmp.SweepEnd.Value = 0.25;
            // A value of 0.25 on the 12-bit amplitude scale is 0x400.
            Assert.Equal(0x400, Word(chip, 0x05));
        }

        [Fact]
        public void StepIntervalsJumpsAndRampPinsLandInTheirBits()
        {
            MainWindowViewModel program = Start.Program();
            AD9914ViewModel chip = program.AD9914;
            DigitalRampModel ramp = chip.DigitalRampModel;

            // SYNC_CLK is the 2500 MHz system clock over 24.
            ramp.RisingStepInterval.Value = 1;
            ramp.FallingStepInterval.DecValue = 0xFFFF;
            // One SYNC_CLK period is 24/2500, so an interval of 1 is about 104.17 periods, stored
            // as 104 (0x68) in the low half. The falling interval fills the high half.
            Assert.Equal(unchecked((int)0xFFFF0068), Word(chip, 0x08));
            // The value reads back from the stored count of 104 periods, not the 1 that was set.
            Assert.Equal(104 * 24 / 2500d, ramp.RisingStepInterval.Value, 9);
            Assert.Equal(24 / 2500d, ramp.RisingStepInterval.Increment, 9);

            ramp.FreqJumpEnable = true;
            ramp.FreqJumpBegin.Value = 50;
            ramp.FreqJumpEnd.Value = 2500;
            ramp.NoDwellHi = true;
            ramp.DrgOverOutputEnable = true;
            // 50 MHz is 0.02 of 2^32, which is 0x051EB852. 2500 MHz would be the full 2^32, which
            // does not fit in 32 bits, so the upper limit holds 0xFFFFFFFF.
            Assert.Equal(0x051EB852, Word(chip, 0x09));
            Assert.Equal(unchecked((int)0xFFFFFFFF), Word(chip, 0x0A));
            // Together the three flags set bits 13, 14 and 18 of 0x01.
            Assert.Equal(0x46000, Word(chip, 0x01) & 0x46000);

            ramp.RampPaused = true;
            ramp.RampDirection = 1;
            // Ramp pause is driven on port B bit 7 and ramp direction on port D bit 3. Both go
            // back low afterwards because the board is shared with later tests.
            Assert.Equal(0x80, ControllerTests.BoardPort(program, RaldarenDdsEval.FX2IOPort.PortB) & 0x80);
            Assert.Equal(0x08, ControllerTests.BoardPort(program, RaldarenDdsEval.FX2IOPort.PortD) & 0x08);
            ramp.RampPaused = false;
            ramp.RampDirection = 0;
        }

        [Fact]
        public void ModulusTurnsFrequencyIntoMOverNAndBaseWords()
        {
            AD9914ViewModel chip = Start.Program().AD9914;
            ModulusModel modulus = chip.ModulusModel;
            chip.SystemClockModel.ExternalClock = 10;

            modulus.OutputFrequency = 1.5;
            // 1.5 MHz over a 10 MHz clock is 0.15, which is 3/20 and already in lowest terms, so
            // Reduce cannot run.
            Assert.Equal(3ul, modulus.M);
            Assert.Equal(20ul, modulus.N);
            Assert.Equal(1ul, modulus.GCF);
            Assert.False(modulus.ReduceCommand.CanExecute(null));
            // The base word is 2^32·3/20 = 644245094.4 cut down to 644245094 (0x26666666). The
            // limit is N = 20, and the step is the remainder 2^32·3 mod 20 = 8.
            Assert.Equal("26666666", modulus.BaseFtw.Data.Replace(" ", ""));
            Assert.Equal("00000014", modulus.ModLimit.Data.Replace(" ", ""));
            Assert.Equal("00000008", modulus.ModStep.Data.Replace(" ", ""));

            modulus.M = 4;
            modulus.N = 10;
            // Setting M and N moves the output: 4/10 of 10 MHz is 4 MHz.
            Assert.Equal(4, modulus.OutputFrequency, 9);
            Assert.Equal(2ul, modulus.GCF);
            Assert.True(modulus.ReduceCommand.CanExecute(null));
            // Dividing both by their common factor 2 gives 2/5 with the same output.
            modulus.ReduceCommand.Execute(null);
            Assert.Equal(2ul, modulus.M);
            Assert.Equal(5ul, modulus.N);
            Assert.Equal(4, modulus.OutputFrequency, 9);

            // A new clock keeps M/N and moves the output.
            chip.SystemClockModel.ExternalClock = 20;
            Assert.Equal(2ul, modulus.M);
            Assert.Equal(8, modulus.OutputFrequency, 9);

            // Editing the limit word gives M and N back from the words.
            modulus.ModLimit.Data = "0000000A";
            Assert.Equal(10ul, modulus.N);
            // N = 10 from the limit word, together with the unchanged base word, gives M = 4, the
            // same 2/5 ratio.
            Assert.Equal(4ul, modulus.M);

            // Large M and N still give the exact remainder step.
            chip.SystemClockModel.ExternalClock = 2500;
            modulus.OutputFrequency = 987.654321;
            // 987.654321 MHz over 2500 MHz gives M = 987654321 and N = 2500000000 with no common
            // factor taken out.
            Assert.Equal(987654321ul, modulus.M);
            Assert.Equal(2500000000ul, modulus.N);
            Assert.Equal("6522C3F3", modulus.BaseFtw.Data.Replace(" ", ""));
            Assert.Equal("3882A500", modulus.ModStep.Data.Replace(" ", ""));
        }

        [Fact]
        public void EnablingTheModulusTakesTheRampWordsAndDisablingGivesThemBack()
        {
            AD9914ViewModel chip = Start.Program().AD9914;
            ModulusModel modulus = chip.ModulusModel;
            DigitalRampModel ramp = chip.DigitalRampModel;
            modulus.IsEnabled = false;
            ramp.IsDrgEnabled = false;
            ramp.DrgMode = (int)RampMode.FREQUENCY;
            ramp.SweepFreq.SweepBegin.DecValue = 0x1111;
            ramp.SweepFreq.SweepEnd.DecValue = 0x2222;
            ramp.SweepFreq.RisingStepSize.DecValue = 0x3333;
            modulus.M = 1;
            modulus.N = 3;
            Assert.Equal(0x1111, Word(chip, 0x04));

            modulus.IsEnabled = true;
            Assert.False(ramp.IsDrgAllowed);
            Assert.True(ramp.IsDrgEnabled);
            // Enabling forces the ramp on and locks it. 0x04 gets 2^32/3 = 0x55555555, 0x05 gets
            // the limit N = 3, 0x06 gets the remainder 2^32 mod 3 = 1, and bit 16 of 0x01 is set.
            Assert.Equal(0x55555555, Word(chip, 0x04));
            Assert.Equal(3, Word(chip, 0x05));
            Assert.Equal(1, Word(chip, 0x06));
            Assert.Equal(0x10000, Word(chip, 0x01) & 0x10000);

            // While enabled, the words follow the modulus.
            modulus.N = 4;
            Assert.Equal(0x40000000, Word(chip, 0x04));
            ramp.SweepFreq.SweepBegin.DecValue = 0x1234;
            // An edit to the frequency ramp while the modulus owns the words is kept in the model
            // but not written.
            Assert.Equal(0x40000000, Word(chip, 0x04));

            modulus.IsEnabled = false;
            Assert.True(ramp.IsDrgAllowed);
            // Disabling writes back the ramp's values, including the edit made while the modulus
            // was enabled.
            Assert.Equal(0x1234, Word(chip, 0x04));
            Assert.Equal(0x2222, Word(chip, 0x05));
            Assert.Equal(0x3333, Word(chip, 0x06));
        }
    }
}
