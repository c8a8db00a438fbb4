/*
 * Checks the AD9914 evaluation board through the peripheral manager and the product's protocols.
 * The manager reads its families from PeripheralManager.xml next to the test binaries and lists a
 * board only after RefreshHardware. Ports and register controllers are usable only after a
 * protocol attaches the board's HandlerFactory, and removing the handler clears them again. The
 * tests check the board's identity, how the GPIO pin groups map onto ports, a register write read
 * back and a pin write reaching the raw port value.
 */
using System;
using System.IO;
using System.Linq;

using DortaTor.Common;
using DortaTor.Dds.Hardware;
using DortaTor.Dds.Hardware.Imports;
using DortaTor.Dds.Products;
using DortaTor.Hardware.Peripheral;
using DortaTor.Hardware.Ports;
using DortaTor.Hardware.Protocols.Gpio;
using DortaTor.Hardware.Protocols.Spi;
using DortaTor.Hardware.Registers;

using Xunit;

// The board stand-in keeps one simulated board for the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AD9914.Tests.Board
{
    public class BoardTests
    {
        /// <summary>
        /// The ten one-pin groups; with IOCONFIG, PS and ADDR they make the thirteen groups the
        /// product is expected to have.
        /// </summary>
        private static readonly string[] SinglePins =
            { "IOUPDATE", "EXTPDCTL", "RESET", "SWPOVR", "LSHOLD", "LSCTL", "EXTAMPCTL", "USB-STATUS", "CYC3RESET", "SYNCIO" };

        /// <summary>
        /// Single throws unless exactly one board is connected after the refresh.
        /// </summary>
        internal static DdsEvalBoard FindBoard()
        {
            PeripheralManager manager = new PeripheralManager(Path.Combine(AppContext.BaseDirectory, "PeripheralManager.xml"));
            manager.RefreshHardware();
            return (DdsEvalBoard)manager.ConnectedHardware.Single();
        }

        [Fact]
        public void PeripheralManagerFindsTheBoardThroughItsFamily()
        {
            PeripheralManager manager = new PeripheralManager(Path.Combine(AppContext.BaseDirectory, "PeripheralManager.xml"));
            Assert.IsType<DdsEvalFamily>(manager.Families.Single());
            // Before RefreshHardware no hardware is listed.
            Assert.Empty(manager.ConnectedHardware);

            manager.RefreshHardware();
            DdsEvalBoard board = (DdsEvalBoard)manager.ConnectedHardware.Single();
            Assert.True(board.IsConnected);
            Assert.Equal("SIM-0", board.Instance);
            Assert.Equal("AD9914-EVB", board.HardwareInfo.HardwareID);

            DdsEvalBoard.EvalBoardInfo info = board.HardwareInfo;
            // A search by the board's own vendor and product IDs finds exactly one device, while a
            // product ID one higher finds none.
            Assert.Single(RaldarenDdsEval.FindHardware(new[] { info.VendorID }, new[] { info.ProductID }));
            Assert.Empty(RaldarenDdsEval.FindHardware(new[] { info.VendorID }, new[] { info.ProductID + 1 }));
        }

        [Fact]
        public void ProductPinGroupsMapOntoTheBoardPorts()
        {
            DdsProduct product = (DdsProduct)new DdsProductFamily().CreateProduct("AD9914");
            Assert.IsType<DdsSpiProtocol>(product.Protocols.First());
            GpioProtocol gpio = product.Protocols.OfType<GpioProtocol>().Single();
            Assert.Equal(SinglePins.Concat(new[] { "IOCONFIG", "PS", "ADDR" }).OrderBy(id => id), gpio.PinGroups.Select(pg => pg.ID).OrderBy(id => id));
            // No ports exist until a handler is attached.
            Assert.Empty(gpio.Ports);

            DdsEvalBoard board = FindBoard();
            gpio.AttachHandler(board.HandlerFactory);
            // All thirteen groups are mapped once the board's handler is attached: ten single pins
            // and three wider groups.
            Assert.Equal(13, gpio.MappedGroups.Count());
            // Each group has one field per bit.
            Assert.All(gpio.MappedGroups, pg => Assert.Equal(pg.Length, pg.Fields.Count));

            // Every mapped pin is a distinct pin of one of the five ports.
            var pins = gpio.MappedGroups.SelectMany(pg => pg.Fields.Values).ToList();
            // The ten single pins plus the pins of IOCONFIG, PS and ADDR make twenty, and none of
            // them is shared.
            Assert.Equal(20, pins.Distinct().Count());
            Assert.All(pins, pin => Assert.Contains(gpio.Ports, port => ((CompositePort)port).Fields.Values.Contains(pin)));
            PinGroup overrun = gpio.MappedGroups.Single(pg => pg.ID == "SWPOVR");
            Assert.Equal(PinDirection.Input, overrun.Direction);

            // Removing the handler also clears the port list and the mapping.
            gpio.RemoveHandler();
            Assert.Empty(gpio.Ports);
            Assert.Empty(gpio.MappedGroups);
        }

        [Fact]
        public void RegistersAndPinsReachTheBoard()
        {
            DdsProduct product = (DdsProduct)new DdsProductFamily().CreateProduct("AD9914");
            DdsEvalBoard board = FindBoard();
            DdsSpiProtocol spi = product.Protocols.OfType<DdsSpiProtocol>().Single();
            GpioProtocol gpio = product.Protocols.OfType<GpioProtocol>().Single();
            spi.AttachHandler(board.HandlerFactory);
            gpio.AttachHandler(board.HandlerFactory);

            IRegisterController registers = spi.CreateRegisterController();
            // Writes a known word at one address and reads it back with the same 32-bit width.
            registers.Write(new SimpleRegister(0x0B, new BitVector(32, 0x12345678)));
            BitVector read = registers.Read(new SimpleRegister(0x0B, new BitVector(32)));
            Assert.Equal(32, read.Length);
            Assert.Equal(0x12345678, (int)read);
            // A neighbouring address still reads 0, so the write stayed at its own address.
            Assert.Equal(0, (int)registers.Read(new SimpleRegister(0x0C, new BitVector(32))));

            // The directions the handler sets: port A's top pin and port C are inputs, E's top pin too.
            IPortController ports = gpio.CreatePortController();
            Assert.Equal(new[] { 0x7F, 0xFF, 0x00, 0xFF, 0x7F }, gpio.Ports.Select(port => (int)ports.GetDirection(port)));

            PinGroup profile = gpio.MappedGroups.Single(pg => pg.ID == "PS");
            // Port B is found as the port that holds the first pin of PS.
            IPort portB = gpio.Ports.Single(port => ((CompositePort)port).Fields.Values.Contains(profile.Fields.Values.First()));
            BitVector before = ports.Read(portB);
            profile.Data = new BitVector(3, 0x5);
            ports.Write(portB);
            // PS = 5 lands in bits 4 to 6 as 0x50, and the mask 0x8F keeps every other bit of the
            // port as it was.
            Assert.Equal(((int)before & 0x8F) | 0x50, (int)ports.Read(portB));
            // The raw port value read through the board's handle shows the same 0x50 under the PS
            // bits.
            Assert.Equal(0x50, RaldarenDdsEval.GetPortValue(board.Handle, RaldarenDdsEval.FX2IOPort.PortB) & 0x70);
        }
    }
}
