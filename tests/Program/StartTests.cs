/*
 * Starts the whole program against the board found by the board tests and checks what start-up,
 * hardware selection, polling, settings files and exit do to the view models. Some tests use
 * Start.Started, which keeps the board's current registers, so they first write the values that
 * start-up reads. Register 0x1B is written back to zero in finally blocks, because its bit 30
 * decides which chip and default clock the program picks.
 */
using System;
using System.IO;
using System.Linq;

using AD9914.Registers;
using AD9914.ViewModels;

using DortaTor.Common;
using DortaTor.Dds.Hardware.Imports;
using DortaTor.Hardware.Registers;

using Xunit;

namespace AD9914.Tests.Program
{
    public class StartTests
    {
        /// <summary>
        /// Looks up a register by address in the software side of the memory map. Single throws if
        /// the address is missing or appears twice.
        /// </summary>
        private static IRegister SoftwareRegister(MainWindowViewModel program, int address)
        {
            return program.AD9914.RegisterMapViewModel.MemoryMap.SoftwareMap.Registers.Single(r => r.Address == address);
        }

        [Fact]
        public void StartAttachesTheBoardAndReadsItsRegisters()
        {
            // 0x1B is cleared so that start-up picks the AD9915 and its 2500 MHz clock.
            Start.WriteBoardRegister(0x1B, 0);
            Start.WriteBoardRegister(0x0B, 0x01020304);

            MainWindowViewModel program = Start.Started();
            Assert.NotNull(program.AD9914.SpiProtocol.Handler);
            Assert.Equal(5, program.AD9914.GpioProtocol.Ports.Count());
            // Start-up reads the board, so the value written before start shows up in the software
            // map.
            Assert.Equal(0x01020304, (int)SoftwareRegister(program, 0x0B).Data);
            Assert.Equal("AD9915 Evaluation Software", program.Title);
            Assert.Equal(2500d, program.AD9914.SystemClockModel.ExternalClock);
        }

        [Fact]
        public void PidBitThirtyPicksTheAD9914AndItsClock()
        {
            Start.WriteBoardRegister(0x1B, 0x40000000);
            try
            {
                MainWindowViewModel program = Start.Started();
                // Bit 30 of 0x1B set makes start-up choose the AD9914 with a 3500 MHz external
                // clock, which also becomes the system clock.
                Assert.Equal("AD9914 Evaluation Software", program.Title);
                Assert.Equal(3500d, program.AD9914.SystemClockModel.ExternalClock);
                Assert.Equal(3500d, program.AD9914.SystemClockModel.SystemClock);
            }
            finally
            {
                Start.WriteBoardRegister(0x1B, 0);
            }
        }

        [Fact]
        public void SelectHardwareAttachesTheChosenBoardOrRemovesTheHandlers()
        {
            MainWindowViewModel program = Start.Program();
            bool requested = false;
            program.RequestSelectHardware += (o, e) => requested = true;
            // SelectHardware raises RequestSelectHardware for the window to handle.
            program.SelectHardware();
            Assert.True(requested);

            PeripheralManagerViewModel manager = program.PeripheralManager;
            bool selectionShown = false;
            manager.PropertyChanged += (o, e) => selectionShown |= e.PropertyName == "SelectedPeripheral";
            manager.RefreshCommand.Execute(null);
            PeripheralViewModel board = manager.ConnectedPeripherals.Single();
            // Refreshing with a single board connected selects that board and reports a
            // SelectedPeripheral change.
            Assert.Same(board, manager.SelectedPeripheral);
            Assert.True(selectionShown);
            Assert.Equal("SIM-0", board.Instance);

            // Cancel keeps the board in use.
            manager.SelectedPeripheral = null;
            // Cancel drops the cleared selection and leaves the board attached.
            manager.CancelCommand.Execute(null);
            Assert.NotNull(manager.SelectedHardware);
            Assert.NotNull(program.AD9914.SpiProtocol.Handler);

            // Confirming with no board removes the handlers.
            manager.ApplyCommand.Execute(null);
            Assert.Null(manager.SelectedHardware);
            Assert.Null(program.AD9914.SpiProtocol.Handler);
            // Without a board there are no GPIO ports, and polling reports no connection.
            Assert.Empty(program.AD9914.GpioProtocol.Ports);
            program.PollHardwareCommand.Execute(null);
            Assert.False(program.IsHardwareConnected);

            // Refresh alone selects the board again and reattaches the SPI handler, without any
            // Apply.
            manager.Refresh();
            Assert.True(manager.ValidateProperties());
            Assert.Same(manager.ConnectedPeripherals.Single().Hardware, manager.SelectedHardware);
            Assert.NotNull(program.AD9914.SpiProtocol.Handler);
        }

        [Fact]
        public void PollingShowsTheConnectionAndTheBoardPins()
        {
            MainWindowViewModel program = Start.Program();
            int handle = ((DortaTor.Dds.Hardware.DdsEvalBoard)program.PeripheralManager.SelectedHardware).Handle;
            Assert.False(program.AD9914.PinControlViewModel.IsSwpOvrEnabled);

            // Port C bit 0 is read back as the SwpOvr pin, which also marks the ramp as finished.
            RaldarenDdsEval.SetPortValue(handle, RaldarenDdsEval.FX2IOPort.PortC, 0x01);
            try
            {
                program.PollHardwareCommand.Execute(null);
                Assert.True(program.IsHardwareConnected);
                Assert.True(program.AD9914.PinControlViewModel.IsSwpOvrEnabled);
                Assert.True(program.AD9914.DigitalRampModel.RampFinished);
            }
            finally
            {
                // This is cleared in finally so that later tests see port C low.
                RaldarenDdsEval.SetPortValue(handle, RaldarenDdsEval.FX2IOPort.PortC, 0x00);
            }
        }

        [Fact]
        public void SaveThenLoadRestoresRegistersAndClock()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".stp");
            // The temporary file is the dialog's answer for both save and load. The second program
            // gets no answer, as if its dialog were closed without a choice.
            MainWindowViewModel program = Start.Program(file);
            MainWindowViewModel cancelled = Start.Program();
            try
            {
                // A software register and the external clock are the two values the saved file is
                // checked to restore.
                SoftwareRegister(program, 0x0D).Data = new BitVector(32, 0x0A0B0C0D);
                program.AD9914.SystemClockModel.ExternalClock = 1234.5;
                program.SaveSettings();
                Assert.True(File.Exists(file));

                SoftwareRegister(program, 0x0D).Data = new BitVector(32, 0);
                program.AD9914.SystemClockModel.ExternalClock = 2000;
                // Load puts back the saved register word and clock over the values changed since
                // the save.
                program.LoadSettings();
                Assert.Equal(0x0A0B0C0D, (int)SoftwareRegister(program, 0x0D).Data);
                Assert.Equal(1234.5, program.AD9914.SystemClockModel.ExternalClock);

                // A dialog closed without a choice changes nothing.
                cancelled.AD9914.SystemClockModel.ExternalClock = 2000;
                cancelled.LoadSettings();
                cancelled.SaveSettings();
                Assert.Equal(2000, cancelled.AD9914.SystemClockModel.ExternalClock);
            }
            finally
            {
                // The temporary file is removed even if an assertion fails.
                File.Delete(file);
            }
        }

        [Fact]
        public void ExitAsksTheWindowToClose()
        {
            MainWindowViewModel program = Start.Program();
            bool exit = false;
            program.RequestExit += (o, e) => exit = true;
            // Exit is checked through the RequestExit event it raises.
            program.Exit();
            Assert.True(exit);
        }
    }
}
