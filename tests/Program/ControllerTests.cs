/*
 * Checks the chip controller against the evaluation board: loading and reading registers, reset,
 * auto-load, DAC calibration, multi-chip sync and the power-down pin. Each test starts a fresh
 * program with Start.Program and compares software registers, pin-group pulses and the board
 * values read back through Start. Helpers find registers and pin groups and record the values a
 * pin group passes through while an action runs.
 */
using System.Collections.Generic;
using System.Linq;

using AD9914.Registers;
using AD9914.ViewModels;

using DortaTor.Common;
using DortaTor.Dds.Hardware;
using DortaTor.Dds.Hardware.Imports;
using DortaTor.Hardware.Ports;
using DortaTor.Hardware.Registers;

using Xunit;

namespace AD9914.Tests.Program
{
    public class ControllerTests
    {
        /// <summary>
        /// Looks a register up by address in the software map; Single throws unless exactly one
        /// matches.
        /// </summary>
        internal static IRegister Register(AD9914ViewModel chip, int address)
        {
            return chip.RegisterMapViewModel.MemoryMap.SoftwareMap.Registers.Single(r => r.Address == address);
        }

        internal static PinGroup Pins(AD9914ViewModel chip, string id)
        {
            // Only the groups the GPIO mapper placed on port pins are searched.
            return chip.GpioProtocol.MappedGroups.Single(pg => pg.ID == id);
        }

        internal static byte BoardPort(MainWindowViewModel program, RaldarenDdsEval.FX2IOPort port)
        {
            // Assumes the selected hardware is a DdsEvalBoard and reads the port's current byte
            // through its handle.
            return RaldarenDdsEval.GetPortValue(((DdsEvalBoard)program.PeripheralManager.SelectedHardware).Handle, port);
        }

        /// <summary>
        /// The values a pin group takes, in order, while an action runs.
        /// </summary>
        internal static List<int> Pulses(AD9914ViewModel chip, string id, System.Action action)
        {
            List<int> values = new List<int>();
            PinGroup pins = Pins(chip, id);
            // Records the group's value after each change, so a high-then-low pulse reads as 1, 0;
            // the handler is removed afterwards, so later changes go unrecorded.
            System.EventHandler record = (o, e) => values.Add((int)pins.Data);
            pins.DataChanged += record;
            action();
            pins.DataChanged -= record;
            return values;
        }

        [Fact]
        public void LoadWritesEveryRegisterAndUpdatesOnce()
        {
            AD9914ViewModel chip = Start.Program().AD9914;
            ControllerViewModel controller = chip.ControllerViewModel;
            Register(chip, 0x09).Data = new BitVector(32, 0x11111111);
            Register(chip, 0x1A).Data = new BitVector(32, 0x0222_3333);
            // A software change marks a load as requested.
            Assert.True(controller.IsLoadRequested);

            // A load writes the changed registers to the board and then pulses IOUPDATE once, high
            // then low.
            Assert.Equal(new[] { 1, 0 }, Pulses(chip, "IOUPDATE", controller.LoadAllRegisters));
            Assert.Equal(0x11111111u, Start.ReadBoardRegister(0x09));
            Assert.Equal(0x02223333u, Start.ReadBoardRegister(0x1A));
            Assert.False(controller.IsLoadRequested);

            controller.IsAutoUpdateEnabled = false;
            // With auto-update off, a load raises no pulse, and PerformIOUpdate gives one on its
            // own.
            Assert.Empty(Pulses(chip, "IOUPDATE", controller.LoadAllRegisters));
            Assert.Equal(new[] { 1, 0 }, Pulses(chip, "IOUPDATE", controller.PerformIOUpdate));
        }

        [Fact]
        public void ReadAndResetBringTheBoardValuesIn()
        {
            AD9914ViewModel chip = Start.Program().AD9914;
            ControllerViewModel controller = chip.ControllerViewModel;
            // A value written straight to the board comes into software through ReadAllRegisters
            // without asking for a load.
            Start.WriteBoardRegister(0x0A, 0x0000ABCD);
            controller.ReadAllRegisters();
            Assert.Equal(0xABCD, (int)Register(chip, 0x0A).Data);
            Assert.False(controller.IsLoadRequested);

            Start.WriteBoardRegister(0x0A, 0x00001234);
            // Reset pulses RESET once, and the register then holds the board's new value.
            Assert.Equal(new[] { 1, 0 }, Pulses(chip, "RESET", controller.Reset));
            Assert.Equal(0x1234, (int)Register(chip, 0x0A).Data);
        }

        [Fact]
        public void AutoLoadWritesASoftwareChangeAtOnce()
        {
            AD9914ViewModel chip = Start.Program().AD9914;
            ControllerViewModel controller = chip.ControllerViewModel;
            Start.WriteBoardRegister(0x09, 0);
            controller.ReadAllRegisters();

            Register(chip, 0x09).Data = new BitVector(32, 0x55);
            Assert.True(controller.IsLoadRequested);
            // Without auto-load the board keeps its old value, and the register waits in
            // UpdatedRegisters.
            Assert.Equal(0u, Start.ReadBoardRegister(0x09));
            Assert.Single(controller.UpdatedRegisters);

            // With auto-load on, the next change goes straight to the board and the list empties.
            controller.IsAutoLoadEnabled = true;
            Register(chip, 0x09).Data = new BitVector(32, 0x66);
            Assert.False(controller.IsLoadRequested);
            Assert.Equal(0x66u, Start.ReadBoardRegister(0x09));
            Assert.Empty(controller.UpdatedRegisters);
        }

        [Fact]
        public void CalibrationAndSyncPulseTheirBitsThroughToTheBoard()
        {
            AD9914ViewModel chip = Start.Program().AD9914;
            ControllerViewModel controller = chip.ControllerViewModel;
            Assert.True(controller.IsSystemClockChanged);

            // The board's CFR4 and CFR3 at each I/O update.
            List<uint> cfr4 = new List<uint>();
            PinGroup update = Pins(chip, "IOUPDATE");
            // On each rising IOUPDATE, records bit 24 of board register 0x03.
            System.EventHandler seen = (o, e) => { if ((bool)update.Data) { cfr4.Add(Start.ReadBoardRegister(0x03) & (1u << 24)); } };
            update.DataChanged += seen;
            controller.CalibrateDac();
            // Calibration updates twice, first with the bit set and then with it cleared, and
            // clears the system-clock-changed flag.
            Assert.Equal(new uint[] { 1u << 24, 0 }, cfr4);
            Assert.False(controller.IsSystemClockChanged);
            Assert.False(controller.IsLoadRequested);

            cfr4.Clear();
            controller.IsAutoUpdateEnabled = false;
            controller.IsAutoLoadEnabled = true;
            // With auto-update off and auto-load on, sync still gives two updates and leaves both
            // the sync flag and bit 31 of register 0x02 cleared.
            controller.PerformMultiChipSync();
            update.DataChanged -= seen;
            Assert.Equal(2, cfr4.Count);
            Assert.False(chip.MultiChipSyncModel.MultiChipSync);
            Assert.Equal(0u, Start.ReadBoardRegister(0x02) & 0x80000000u);
        }

        [Fact]
        public void PowerDownPinFollowsTheController()
        {
            MainWindowViewModel program = Start.Program();
            ControllerViewModel controller = program.AD9914.ControllerViewModel;
            List<string> changed = new List<string>();
            controller.PropertyChanged += (o, e) => changed.Add(e.PropertyName);

            // Asserting power down also enables external power-down control, raises
            // PropertyChanged and drives bit 3 of board port A high.
            controller.IsPowerDownAsserted = true;
            Assert.True(controller.IsPowerDownAsserted);
            Assert.True(program.AD9914.PinControlViewModel.IsExtPdCtlEnabled);
            Assert.Contains("IsPowerDownAsserted", changed);
            Assert.Equal(0x08, BoardPort(program, RaldarenDdsEval.FX2IOPort.PortA) & 0x08);

            controller.IsPowerDownAsserted = false;
            Assert.Equal(0, BoardPort(program, RaldarenDdsEval.FX2IOPort.PortA) & 0x08);
        }
    }
}
