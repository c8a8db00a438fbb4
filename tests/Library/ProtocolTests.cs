/*
 * Checks the SPI and I2C protocols against recording handlers: each test attaches a handler
 * through a factory and then checks the exact bytes it receives for register writes and reads. For
 * SPI the instruction sits above the data and the bytes go out least significant first; for I2C
 * the register address goes high byte first, then the data.
 */
using System;
using System.Collections.Generic;

using DortaTor.Common;
using DortaTor.Hardware.Protocols;
using DortaTor.Hardware.Protocols.I2C;
using DortaTor.Hardware.Protocols.Spi;
using DortaTor.Hardware.Registers;

using Xunit;

namespace AD9914.Tests.Library
{
    public class ProtocolTests
    {
        // The handlers a library caller hands in; these record the bytes they are given.
        private class SpiHandler : HscSpiHandler
        {
            /// <summary>
            /// The buffer of each Write, in call order.
            /// </summary>
            public List<byte[]> Writes = new List<byte[]>();
            public byte[] LastRead;
            /// <summary>
            /// Every Read returns this buffer, whatever is asked.
            /// </summary>
            public byte[] Answer = new byte[] { 0 };

            public override byte[] Read(byte[] writeData, int readLength)
            {
                LastRead = writeData;
                return Answer;
            }

            public override void Write(byte[] writeData)
            {
                Writes.Add(writeData);
            }
        }

        private class I2CHandler : HscI2CHandler
        {
            public byte Address;
            public byte[] Written;
            public byte[] LastRead;
            public I2CSpeed Speed;

            public override byte[] Read(byte i2cAddress, byte[] writeData, int readLength)
            {
                Address = i2cAddress;
                LastRead = writeData;
                return new byte[] { 0x5A };
            }

            public override void Write(byte i2cAddress, byte[] writeData)
            {
                Address = i2cAddress;
                Written = writeData;
            }

            public override void SetSpeed(I2CSpeed speed)
            {
                Speed = speed;
            }

            public override int GetSpeed()
            {
                return (int)Speed;
            }

            public override int Ping(byte i2cAddress)
            {
                return i2cAddress;
            }
        }

        /// <summary>
        /// Hands out its one handler only when it is an instance of the requested type, and null
        /// otherwise.
        /// </summary>
        private class Factory : IProtocolHandlerFactory
        {
            public IProtocolHandler Handler;

            public IProtocolHandler CreateProtocolHandler(Type handlerType)
            {
                return handlerType.IsInstanceOfType(Handler) ? Handler : null;
            }
        }

        [Fact]
        public void HscSpiSendsSixteenBitInstructionsThroughItsHandler()
        {
            HscSpiProtocol protocol = new HscSpiProtocol();
            SpiHandler handler = new SpiHandler { Answer = new byte[] { 0xC4 } };
            // AttachHandler returns the handler it got and sets it to three-wire.
            Assert.Same(handler, protocol.AttachHandler(new Factory { Handler = handler }));
            Assert.Equal(SpiConnection.ThreeWire, handler.Connection);

            IRegisterController controller = protocol.CreateRegisterController();
            controller.Write(new SimpleRegister(0x12, new BitVector(8, 0xAB)));
            // The 16-bit instruction 0x0012 above the data 0xAB forms 0x0012AB, which is sent low
            // byte first as AB 12 00.
            Assert.Equal(new byte[] { 0xAB, 0x12, 0x00 }, handler.Writes[0]);

            BitVector read = controller.Read(new SimpleRegister(0x1234, new BitVector(8)));
            // A read sets the top instruction bit, so 0x1234 becomes 0x9234, sent as 34 92.
            Assert.Equal(new byte[] { 0x34, 0x92 }, handler.LastRead);
            Assert.Equal(0xC4, (int)read);

            protocol.Settings.ChipSelect = 2;
            // Chip select goes straight through to the handler.
            Assert.Equal(2, handler.ChipSelect);
            protocol.Settings.LsbFirst = true;
            protocol.Write(0x01, 0x01);
            // With LSB first, instruction 0x0001 reversed in 16 bits is 0x8000 and data 0x01
            // reversed in 8 bits is 0x80, so 0x800080 goes out as 80 00 80.
            Assert.Equal(new byte[] { 0x80, 0x00, 0x80 }, handler.Writes[1]);
            // An instruction length of 12 is rejected.
            Assert.Throws<ArgumentException>(() => protocol.Settings.InstructionLength = 12);

            protocol.RemoveHandler();
            // With no handler attached, a read gives 0.
            Assert.Equal(0, protocol.Read(0x12));
        }

        [Fact]
        public void DdsSpiSendsEightBitInstructionsAfterTheData()
        {
            DdsSpiProtocol protocol = new DdsSpiProtocol();
            SpiHandler handler = new SpiHandler { Answer = new byte[] { 0x78, 0x56, 0x34, 0x12 } };
            protocol.AttachHandler(new Factory { Handler = handler });

            protocol.Write(0x0B, new BitVector(32, 0x11223344));
            // The 8-bit instruction 0x0B sits above the 32-bit data, so it is the last byte sent.
            Assert.Equal(new byte[] { 0x44, 0x33, 0x22, 0x11, 0x0B }, handler.Writes[0]);
            // The read flag turns 0x1B into 0x9B, and the answer bytes are taken low byte first,
            // giving 0x12345678.
            Assert.Equal(0x12345678, (int)protocol.Read(0x1B, 4));
            Assert.Equal(new byte[] { 0x9B }, handler.LastRead);
        }

        [Fact]
        public void HscI2CSendsTheAddressHighByteFirst()
        {
            HscI2CProtocol protocol = new HscI2CProtocol();
            Assert.Equal(-55, protocol.GetSpeed());
            I2CHandler handler = new I2CHandler();
            protocol.AttachHandler(new Factory { Handler = handler });

            protocol.CreateRegisterController().Write(new SimpleRegister(0x1234, new BitVector(8, 0x56)));
            // With no I2C address set, the handler gets 0x69; the register address goes high byte
            // first, then the data.
            Assert.Equal(0x69, handler.Address);
            Assert.Equal(new byte[] { 0x12, 0x34, 0x56 }, handler.Written);

            protocol.Settings.I2CAddress = 0x20;
            Assert.Equal(0x5A, protocol.Read(0x0102));
            Assert.Equal(0x20, handler.Address);
            // The address set in Settings is used, and a read sends only the two address bytes.
            Assert.Equal(new byte[] { 0x01, 0x02 }, handler.LastRead);

            protocol.SetSpeed(I2CSpeed.LOW_SPEED);
            Assert.Equal((int)I2CSpeed.LOW_SPEED, protocol.GetSpeed());
            protocol.Settings.I2CSpeed = I2CSpeed.LOW_SPEED;
            Assert.Equal(I2CSpeed.LOW_SPEED, protocol.Settings.I2CSpeed);
            // Only defined I2CSpeed values are accepted.
            Assert.Throws<ArgumentException>(() => protocol.Settings.I2CSpeed = (I2CSpeed)7);
        }
    }
}
