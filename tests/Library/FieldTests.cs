/*
 * Checks how bit fields keep their values and raise events: a simple field alone, a composite
 * register that spreads its data over child fields, and a bit group built from offsets.
 */
using DortaTor.Common;
using DortaTor.Common.BitFields;
using DortaTor.Hardware.Registers;

using Xunit;

namespace AD9914.Tests.Library
{
    public class FieldTests
    {
        [Fact]
        public void SimpleFieldRaisesChangeOnlyForANewValueAndKeepsItsLength()
        {
            SimpleBitField field = new SimpleBitField("F", "", new BitVector(4, 0x3));
            int changes = 0;
            field.DataChanged += (s, e) => changes++;

            // Writing an equal value raises no change.
            field.Data = new BitVector(4, 0x3);
            Assert.Equal(0, changes);
            // A wider value is cut to the field's 4 bits, keeping the low ones: 0xA5 becomes 0x5.
            field.Data = new BitVector(8, 0xA5);
            Assert.Equal(1, changes);
            Assert.Equal(4, field.Data.Length);
            Assert.Equal(0x5, (int)field.Data);

            // Reset goes back to the default 0x3 and counts as a change.
            field.Reset();
            Assert.Equal(2, changes);
            Assert.Equal(0x3, (int)field.Data);
        }

        [Fact]
        public void CompositeFieldSpreadsDataAndCollapsesChildEvents()
        {
            CompositeRegister register = new CompositeRegister("R", "", 16, 0x05);
            SimpleBitField low = new SimpleBitField("Low", "", new BitVector(4));
            SimpleBitField high = new SimpleBitField("High", "", new BitVector(8));
            BitVector.Section lowSection = BitVector.CreateSection(3, 0);
            register.AddField(lowSection, low);
            // AddFullField places the 8-bit field from bit 8 up, covering bits 15..8.
            register.AddFullField(8, high);
            int changes = 0, asserts = 0;
            register.DataChanged += (s, e) => changes++;
            register.DataAsserted += (s, e) => asserts++;

            // One write raises one change for the register even though both children change; bits
            // 7..4 belong to no field and read as 0, so 0xABCD reads back as 0xAB0D.
            register.Data = new BitVector(16, 0xABCD);
            Assert.Equal(1, changes);
            Assert.Equal(0xD, (int)low.Data);
            Assert.Equal(0xAB, (int)high.Data);
            Assert.Equal(0xAB0D, (int)register.Data);

            low.Data = new BitVector(4, 0x1);
            Assert.Equal(2, changes);

            // A child's assert reaches the owner once after a change, and not again until the
            // next change.
            low.Assert();
            low.Assert();
            Assert.Equal(1, asserts);
            register.Assert();
            Assert.Equal(2, asserts);

            register.Reset();
            Assert.Equal(3, changes);
            Assert.Equal(0, (int)register.Data);

            // Once removed, the field's changes no longer reach the register.
            Assert.True(register.Fields.Remove(lowSection));
            low.Data = new BitVector(4, 0x7);
            Assert.Equal(3, changes);
        }

        [Fact]
        public void BitGroupAndRegisterKeepTheirShape()
        {
            BitGroup group = new BitGroup("G", "", 6);
            group.AddField(0, new SimpleBitField("B0", "", new BitVector(1)));
            group.AddFullField(1, new SimpleBitField("B41", "", new BitVector(4, 0x9)));
            // The 4-bit default 0x9 starts at bit 1, so the group default is 0x9 << 1 = 0x12.
            Assert.Equal(0x12, (int)group.DefaultData);
            // The register name is the address written as 0x and eight hex digits.
            Assert.Equal("0x0000001B", new SimpleRegister(0x1B, new BitVector(32)).Name);
        }
    }
}
