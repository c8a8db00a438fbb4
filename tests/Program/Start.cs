using System.Collections.Generic;
using System.Linq;

using AD9914.Dialogs;
using AD9914.ViewModels;

using DortaTor.Common;
using DortaTor.Dds.Hardware;
using DortaTor.Dds.Products;
using DortaTor.Hardware.Protocols.Spi;
using DortaTor.Hardware.Registers;

namespace AD9914.Tests.Program
{
    /// <summary>
    /// Starts the program's view models as MainWindow does, with a file dialog that answers with
    /// the test's own files.
    /// </summary>
    internal static class Start
    {
        /// <summary>
        /// Starts on a board whose registers are all zero.
        /// </summary>
        public static MainWindowViewModel Program(params string[] dialogAnswer)
        {
            for (int address = 0; address <= 0x1B; address++)
            {
                WriteBoardRegister(address, 0);
            }
            return Started(dialogAnswer);
        }

        /// <summary>
        /// Starts on the board as it is.
        /// </summary>
        public static MainWindowViewModel Started(params string[] dialogAnswer)
        {
            return new MainWindowViewModel(new FileDialogMediator(args => dialogAnswer));
        }

        /// <summary>
        /// Writes a register straight into the board, through the product's own SPI protocol.
        /// </summary>
        public static void WriteBoardRegister(int address, uint value)
        {
            BoardRegisters().Write(new SimpleRegister(address, new BitVector(32, value)));
        }

        public static uint ReadBoardRegister(int address)
        {
            return (uint)BoardRegisters().Read(new SimpleRegister(address, new BitVector(32)));
        }

        private static IRegisterController BoardRegisters()
        {
            DdsSpiProtocol spi = new DdsProductFamily().CreateProduct("AD9914").Protocols.OfType<DdsSpiProtocol>().Single();
            spi.AttachHandler(Board.BoardTests.FindBoard().HandlerFactory);
            return spi.CreateRegisterController();
        }
    }
}
