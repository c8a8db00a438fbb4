/*
 * Checks the register map and register access view models. Edits made in binary or hex reach the
 * chip models and are marked as differing from the board until they are loaded, and the hardware
 * view shows what the board holds. Single transfers write and read any address and keep a history
 * of what they did.
 */
using System.Linq;

using AD9914.Registers;
using AD9914.ViewModels;

using DortaTor.Common;

using Xunit;

namespace AD9914.Tests.Program
{
    public class RegisterTests
    {
        [Fact]
        public void RegisterMapEditsInEachBaseAndMarksWhatDiffersFromTheBoard()
        {
            AD9914ViewModel chip = Start.Program().AD9914;
            RegisterMapViewModel map = chip.RegisterMapViewModel;
            Assert.Equal(27, map.Registers.Count);

            map.NumberBase = 2;
            RegisterViewModel cfr2 = map.Registers.Single(r => r.Address == 0x01);
            Assert.Equal("00000000 00000000 00000000 00000000", cfr2.Data);
            // Setting bit 19 of 0x01 in binary turns the digital ramp on.
            cfr2.Data = "00000000 00001000 00000000 00000000";
            Assert.True(chip.DigitalRampModel.IsDrgEnabled);
            // HasChanged marks a register whose software value differs from what the board holds.
            Assert.True(cfr2.HasChanged);

            map.NumberBase = 16;
            RegisterViewModel jump = map.Registers.Single(r => r.Address == 0x09);
            jump.Data = "12 34 56 78";
            Assert.Equal(0x12345678, (int)ControllerTests.Register(chip, 0x09).Data);

            chip.ControllerViewModel.LoadAllRegisters();
            // Loading all registers writes them to the board, so nothing differs afterwards.
            Assert.False(cfr2.HasChanged);
            Assert.False(jump.HasChanged);

            // The hardware view shows what the board was last known to hold.
            map.Source = 1;
            Assert.Equal("12 34 56 78", map.Registers.Single(r => r.Address == 0x09).Data);

            map.Source = 0;
            // A write made directly on the board only shows after Refresh reads the board again.
            Start.WriteBoardRegister(0x09, 0x0BADF00D);
            map.RefreshCommand.Execute(null);
            Assert.True(map.Registers.Single(r => r.Address == 0x09).HasChanged);
            // Only 0x09 was changed on the board, so 0x01 still matches.
            Assert.False(map.Registers.Single(r => r.Address == 0x01).HasChanged);
            map.Source = 1;
            Assert.Equal("0B AD F0 0D", map.Registers.Single(r => r.Address == 0x09).Data);
        }

        [Fact]
        public void RegisterAccessWritesReadsAndKeepsAHistory()
        {
            AD9914ViewModel chip = Start.Program().AD9914;
            RegisterAccessViewModel access = chip.RegisterAccessViewModel;

            access.Address = 0x0A;
            access.Length = 8;
            access.WriteData = "CAFE0001";
            access.WriteCommand.Execute(null);
            // 0x0A is in the map, so the length follows its 32-bit width and the written word is
            // also copied into the software register.
            Assert.Equal(32, access.Length);
            Assert.Equal(0xCAFE0001u, Start.ReadBoardRegister(0x0A));
            Assert.Equal(0xCAFE0001u, (uint)ControllerTests.Register(chip, 0x0A).Data);
            // A direct write leaves no load pending.
            Assert.False(chip.ControllerViewModel.IsLoadRequested);

            // An address outside the map goes out at the chosen length.
            access.Address = 0x1B;
            access.Length = 16;
            access.WriteData = "BEEF";
            access.Write();
            Assert.Equal(0xBEEFu, Start.ReadBoardRegister(0x1B));
            // WriteData is overwritten so that the copy below can only have come from the read.
            access.WriteData = "0";
            access.ReadCommand.Execute(null);
            Assert.Equal("BEEF", access.ReadData);
            Start.WriteBoardRegister(0x1B, 0);

            access.CopyDataCommand.Execute(null);
            Assert.Equal("BEEF", access.WriteData);
            // Each write and read is appended in order with its name, address and data.
            Assert.Equal(new[] { "Write", "Write", "Read" }, access.TransferHistory.Select(t => t.Name));
            Assert.Equal(new[] { 0x0A, 0x1B, 0x1B }, access.TransferHistory.Select(t => t.Address));
            Assert.Equal("CAFE0001", access.TransferHistory[0].Data);

            access.ClearHistoryCommand.Execute(null);
            Assert.Empty(access.TransferHistory);
            access.IsAppendTransfersEnabled = false;
            access.Address = 0x0A;
            // With appending off, a read still updates ReadData but adds nothing to the history.
            access.Read();
            Assert.Equal("CAFE0001", access.ReadData);
            Assert.Empty(access.TransferHistory);
        }
    }
}
