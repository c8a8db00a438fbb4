/*
 * Drives the program's pin and clock view models against the board found by the board tests, then
 * checks the port pins, register words and clock values that result. Pin setters are read back
 * from FX2 ports A, B and D through ControllerTests.BoardPort. The clock tests follow one
 * frequency word as the system clock moves between the external clock and the PLL output. Each
 * test starts from Start.Program, which zeroes the board registers first.
 */
using System.Collections.Generic;

using AD9914.Models;
using AD9914.ViewModels;

using DortaTor.Common;
using DortaTor.Dds.Hardware.Imports;

using Xunit;

namespace AD9914.Tests.Program
{
    public class PinAndClockTests
    {
        [Fact]
        public void PinControlDrivesSinglePinsAndSingleBitsOfTheGroups()
        {
            MainWindowViewModel program = Start.Program();
            PinControlViewModel pins = program.AD9914.PinControlViewModel;
            List<string> changed = new List<string>();
            pins.PropertyChanged += (o, e) => changed.Add(e.PropertyName);

            pins.IsSyncIOEnabled = true;
            // SYNC_IO is bit 4 of port A, and the mask keeps the other pins out of the check.
            Assert.Equal(0x10, ControllerTests.BoardPort(program, RaldarenDdsEval.FX2IOPort.PortA) & 0x10);

            // Port B: IOCONFIG on bits 0-3, PS on bits 4-6.
            pins.IsIoConfig2Enabled = true;
            pins.IsIoConfig0Enabled = true;
            pins.IsIoConfig0Enabled = false;
            pins.IsPs1Enabled = true;
            // IOCONFIG2 gives bit 2 (0x04) and PS1 gives bit 5 (0x20), so the result is 0x24.
            // IOCONFIG0 was set and then cleared, which leaves bit 0 low.
            Assert.Equal(0x24, ControllerTests.BoardPort(program, RaldarenDdsEval.FX2IOPort.PortB) & 0x7F);
            Assert.True(pins.IsIoConfig2Enabled);
            Assert.False(pins.IsIoConfig3Enabled);
            // Setting one PS pin also raises a change notification for the PS2 pin.
            Assert.Contains("IsPs2Enabled", changed);

            // Port D: ADDR on bits 0-2, LSCTL on bit 3.
            pins.IsAddr2Enabled = true;
            pins.IsAddr0Enabled = true;
            pins.IsAddr2Enabled = false;
            pins.IsLsCtlEnabled = true;
            // ADDR0 gives bit 0 and LSCTL gives bit 3, so the result is 0x09, and ADDR2 went back
            // low. Setting LSCTL also shows in the ramp model as ramp direction 1.
            Assert.Equal(0x09, ControllerTests.BoardPort(program, RaldarenDdsEval.FX2IOPort.PortD) & 0x0F);
            Assert.Equal(1, program.AD9914.DigitalRampModel.RampDirection);

            // Start.Program zeroes only the registers and not the port pins, so the pins set here
            // are returned low for the tests that follow on the same board.
            pins.IsPs1Enabled = false;
            pins.IsIoConfig2Enabled = false;
            pins.IsAddr0Enabled = false;
            pins.IsLsCtlEnabled = false;
            pins.IsSyncIOEnabled = false;
        }

        [Fact]
        public void ExternalClockAndPllGiveTheSystemClock()
        {
            AD9914ViewModel chip = Start.Program().AD9914;
            SystemClockModel clock = chip.SystemClockModel;
            chip.ControllerViewModel.CalibrateDac();
            int changes = 0;
            clock.SystemClockChanged += (o, e) => changes++;

            chip.ProfileModeModel.Frequency.DecValue = 0x40000000;
            // The frequency word 0x40000000 is a quarter of 2^32, so at a 1000 MHz system clock it
            // reads back as 250, and at 3000 MHz below as 750.
            clock.ExternalClock = 1000;
            Assert.Equal(1000, clock.SystemClock);
            Assert.Equal(250, chip.ProfileModeModel.Frequency.Value, 6);
            Assert.True(chip.ControllerViewModel.IsSystemClockChanged);

            chip.PllModel.Multiplier = 3;
            // With the PLL off, the multiplier does not reach the system clock, so only the
            // external clock change has been counted.
            Assert.Equal(1, changes);
            chip.PllModel.IsPllEnabled = true;
            Assert.Equal(3000, clock.SystemClock);
            Assert.Equal(2, changes);
            Assert.Equal(750, chip.ProfileModeModel.Frequency.Value, 6);
            // In register 0x02 the multiplier 3 shows as 0x300 in bits 8-15 and the enabled PLL as
            // bit 18, while bit 19 stays clear.
            Assert.Equal(0x00040300, (int)ControllerTests.Register(chip, 0x02).Data & 0x000CFF00);

            chip.PllModel.IsPllEnabled = false;
            Assert.Equal(1000, clock.SystemClock);
        }

        [Fact]
        public void LockDetectIsReadFromTheBoard()
        {
            AD9914ViewModel chip = Start.Program().AD9914;
            Start.WriteBoardRegister(0x1B, 1u << 24);
            try
            {
                chip.PllModel.ReadPLLLockDetect();
                Assert.True(chip.PllModel.IsLockDetect);
            }
            finally
            {
                // This is restored in finally so that a failed assertion still leaves bit 24 of
                // 0x1B clear for the other tests.
                Start.WriteBoardRegister(0x1B, 0);
            }
            chip.PllModel.ReadPLLLockDetect();
            Assert.False(chip.PllModel.IsLockDetect);
        }
    }
}
