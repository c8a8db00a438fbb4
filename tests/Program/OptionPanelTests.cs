/*
 * Sets each option-panel property the test covers on cleared registers and checks the whole value
 * of each of the four control registers, so every setting must land in its own bits without
 * disturbing the others. It then loads the registers and checks one of them on the board.
 */
using AD9914.ViewModels;

using Xunit;

namespace AD9914.Tests.Program
{
    public class OptionPanelTests
    {
        [Fact]
        public void EachPanelSettingLandsInItsRegisterBits()
        {
            MainWindowViewModel program = Start.Program();
            AD9914ViewModel chip = program.AD9914;
            // Clearing registers 0x00 to 0x03 first makes the expected values depend only on the
            // settings below.
            foreach (int address in new[] { 0x00, 0x01, 0x02, 0x03 })
            {
                ControllerTests.Register(chip, address).Data = new DortaTor.Common.BitVector(32);
            }

            chip.OskModel.IsOskEnabled = true;
            chip.OskModel.IsExternalOskEnabled = true;
            chip.OskModel.IsExternalOskPinActivated = true;
            chip.AuxiliaryModel.UseClearPhaseAccumulator = true;
            chip.AuxiliaryModel.UseAutoClearPhaseAccumulator = true;
            chip.AuxiliaryModel.IsSineOutputEnabled = true;
            chip.AuxiliaryModel.IsMatchedLatencyEnabled = true;
            chip.IOControlModel.IsLsbFirstEnabled = true;
            chip.IOControlModel.UseSdioInputOnly = true;
            chip.ParallelPortModel.IsSyncClkInverted = true;
            chip.ParallelPortModel.IsSyncclkEnabled = true;
            chip.ParallelPortModel.IsDataPortModeEnabled = true;
            chip.ParallelPortModel.UseRelieveDataPortIOSync = true;
            chip.MultiChipSyncModel.IsSyncOutEnabled = true;
            chip.MultiChipSyncModel.IsMcsOneTimeShotEnabled = true;
            chip.MultiChipSyncModel.SyncInDelaySel = 5;
            chip.MultiChipSyncModel.SyncOutDelaySel = 3;
            chip.BiasModel.RmxFFBias = 1;
            chip.BiasModel.McsFFBias = 2;
            chip.BiasModel.DacClockFFBias = 3;
            chip.ClockCalibrationModel.FreeRunDivPowDown = true;
            chip.ClockCalibrationModel.CalClkPowDown = true;
            chip.ClockCalibrationModel.DigClkPol = 1;
            chip.ClockCalibrationModel.DecBandgapTrim = 6;
            chip.PowerDownModel.IsDigitalPowerDown = true;
            chip.PowerDownModel.IsDacPowerDown = true;
            chip.PowerDownModel.IsRefClkInputPowerDown = true;
            chip.PowerDownModel.IsExternalPowerDownControl = true;

            // CFR1: ramp accumulator bits 23..20 untouched; CFR2: ramp and modulus bits untouched.
            Assert.Equal(0x002B01EB, (int)ControllerTests.Register(chip, 0x00).Data);
            Assert.Equal(0x00408E00, (int)ControllerTests.Register(chip, 0x01).Data);
            Assert.Equal(0x6E800000, (int)ControllerTests.Register(chip, 0x02).Data);
            Assert.Equal(0x0C639100, (int)ControllerTests.Register(chip, 0x03).Data);
            // The OSK settings also turn on external amplitude control in the pin control view.
            Assert.True(chip.PinControlViewModel.IsExtAmpCtlEnabled);
            // Settings that share registers with later settings still read back as set.
            Assert.Equal(6, chip.ClockCalibrationModel.DecBandgapTrim);
            Assert.Equal(5, chip.MultiChipSyncModel.SyncInDelaySel);

            chip.ControllerViewModel.LoadAllRegisters();
            // A load copies the software value of register 0x03 to the board unchanged.
            Assert.Equal(0x0C639100u, Start.ReadBoardRegister(0x03));
            // Turns external amplitude control back off after the checks.
            chip.PinControlViewModel.IsExtAmpCtlEnabled = false;
        }
    }
}
