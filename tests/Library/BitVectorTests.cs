/*
 * Checks BitVector, a fixed-length bit vector, through parsing and formatting, slicing,
 * concatenation, shifts, comparison, logic and conversions. Each test builds small vectors from
 * hex or binary literals, so every expected value can be traced bit by bit.
 */
using System;

using DortaTor.Common;

using Xunit;

namespace AD9914.Tests.Library
{
    public class BitVectorTests
    {
        [Fact]
        public void ParsesAndFormatsInBaseTwoAndSixteen()
        {
            // A hex string gives four bits per digit, so three digits make a 12-bit vector.
            BitVector hex = BitVector.Parse("1F3");
            Assert.Equal(12, hex.Length);
            Assert.Equal(0x1F3, (int)hex);
            Assert.Equal("1F3", hex.ToString());

            // In base 2 each digit is one bit; a third argument fixes the length and pads the high
            // bits with zeros.
            BitVector bin = BitVector.Parse("101", 2);
            Assert.Equal(3, bin.Length);
            Assert.Equal("101", bin.ToString(2));
            Assert.Equal("00000101", BitVector.Parse("101", 2, 8).ToString(2));
            // A string wider than the length keeps only the bits that fit.
            Assert.Equal(BitVector.Parse("B", 16), BitVector.Parse("AB", 16, 4));
            // Formatting in base 16 rounds up to whole digits: the 3-bit 101 prints as one digit,
            // 5.
            Assert.Equal("5", bin.ToString(16));

            // Only bases 2 and 16 are accepted, both when parsing and when formatting.
            Assert.Throws<ArgumentException>(() => BitVector.Parse("12", 10));
            Assert.Throws<ArgumentException>(() => bin.ToString(8));
        }

        [Fact]
        public void SlicesReadAndWriteOnlyTheirBits()
        {
            BitVector bv = new BitVector(16, 0xB4C3);
            // A slice [high, low] includes both ends: 0xB4 is 10110100, and bits 5..2 read 1101,
            // or 0xD.
            Assert.Equal(0xD, (int)new BitVector(8, 0xB4)[5, 2]);
            Assert.Equal(0xB4, (int)bv[15, 8]);
            Assert.True((bool)bv[0]);
            Assert.False((bool)bv[2]);

            // Writing a slice changes bits 11..4 only: 0xB4C3 becomes 0xBFF3, and bits 3..0 keep
            // their 3.
            bv[11, 4] = 0xFF;
            Assert.Equal(0xBFF3, (int)bv);
            bv[BitVector.CreateSection(0)] = false;
            Assert.Equal(0xBFF2, (int)bv);

            Assert.Throws<ArgumentException>(() => bv[16]);
        }

        [Fact]
        public void ConcatenationPutsTheLeftOperandHigh()
        {
            // The result is 4 + 8 = 12 bits long.
            BitVector joined = new BitVector(4, 0xA) + new BitVector(8, 0x5C);
            Assert.Equal(12, joined.Length);
            Assert.Equal(0xA5C, (int)joined);
            Assert.Equal(0x555, (int)(new BitVector(4, 0x5) * 3));
        }

        [Fact]
        public void ShiftsKeepTheLengthAndDropBitsOffTheEnds()
        {
            // 0x8F1 is 100011110001; a left shift drops the top 1 and gives 0x1E2, and a negative
            // right shift shifts left.
            BitVector bv = new BitVector(12, 0x8F1);
            Assert.Equal(0x1E2, (int)(bv << 1));
            Assert.Equal(0x478, (int)(bv >> 1));
            Assert.Equal(0x1E2, (int)(bv >> -1));
            Assert.Equal(0, (int)(bv << 12));
            Assert.Equal(0x8, (int)(new BitVector(4, 0xC) << 1));
            Assert.Equal(0x4, (int)(BitVector.ONE << 2));
            Assert.Equal(8, BitVector.ONE.Length);
            Assert.False((bool)BitVector.ZERO);
        }

        [Fact]
        public void ComparesByValueAcrossLengths()
        {
            // Equality and ordering compare values only, so 8-bit and 16-bit vectors holding 5 are
            // equal.
            Assert.True(new BitVector(8, 5) == new BitVector(16, 5));
            Assert.True(new BitVector(8, 6) > new BitVector(16, 5));
            Assert.True(new BitVector(8, 4) < new BitVector(16, 0x100));
            Assert.False(new BitVector(8, 5) == null);
            Assert.Equal(0, new BitVector(8, 5).CompareTo(new BitVector(16, 5)));
        }

        [Fact]
        public void LogicAndConversions()
        {
            BitVector a = new BitVector(8, 0xF0);
            BitVector b = new BitVector(8, 0x3C);
            Assert.Equal(0x30, (int)(a & b));
            Assert.Equal(0xFC, (int)(a | b));
            Assert.Equal(0xCC, (int)(a ^ b));
            Assert.Equal(0x0F, (int)~a);

            // An int converts to a 32-bit vector, so -1 becomes 32 ones and reads back as
            // uint.MaxValue.
            BitVector fromInt = -1;
            Assert.Equal(32, fromInt.Length);
            Assert.Equal(uint.MaxValue, (uint)fromInt);
            Assert.Equal(1, ((BitVector)true).Length);
            // ToBytes puts the least significant byte first.
            Assert.Equal(new byte[] { 0x34, 0x12 }, new BitVector(16, 0x1234).ToBytes());
            // Reverse mirrors the bits within the length: 6-bit 001101 becomes 101100, 0x2C, and
            // 9-bit 100011001 becomes 100110001, 0x131.
            Assert.Equal(0x2C, (int)new BitVector(6, 0x0D).Reverse());
            Assert.Equal(0x0D, (int)new BitVector(5, 0x16).Reverse());
            Assert.Equal(0x131, (int)new BitVector(9, 0x119).Reverse());
        }
    }
}
