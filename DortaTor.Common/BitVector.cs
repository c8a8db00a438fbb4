using System;
using System.Linq;
using System.Xml.Linq;

namespace DortaTor.Common {
	/// <summary>
	/// Represents an ordered list of bits, indexed from right to left (0 to Length-1).
	/// </summary>
	/// <example>
	/// <para>Create a new BitVector</para>
	/// <code>BitVector bv = new BitVector(23, 0xFF);  // 23 bits with the lowest 8 bits set</code>
	/// <para>Get a section of bits</para>
	/// <code>//Get bits 68 thru 72</code>
	/// <code>BitVector bv2 = bv[72, 68];</code>
	/// <para>Change a section of bits</para>
	/// <code>//Set bits 7 thru 0 to 0xA</code>
	/// <code>bv[7, 0] = 0xA;</code>
	/// <para>Get a single bit</para>
	/// <code>//Get bit 20</code>
	/// <code>BitVector bv3 = bv[20];</code>
	/// <para>Change a single bit</para>
	/// <code>//Set bit 64 to 1</code>
	/// <code>bv[64] = 1;</code>
	/// </example>
	public sealed class BitVector : ICloneable, IComparable, IComparable<BitVector>, IConvertible, IEquatable<BitVector>, IFormattable {
		#region CONST

		/// <summary>
		/// Each array element holds one byte, so element arithmetic and byte arithmetic use the
		/// same width; changing this constant alone would break the byte-based shifts and
		/// BitConverter conversions.
		/// </summary>
		private const Int32 _BYTE_BIT_LENGTH = 8;
		private const Int32 _ELEM_BIT_LENGTH = _BYTE_BIT_LENGTH;

		#endregion // CONST

		#region FIELDS

		/// <summary>
		/// Bytes are stored little-endian: element 0 holds bits 7..0. _mask has the same length as
		/// _value and has 1s only for bits below _bitLength, so every writer must AND with it to
		/// keep the unused top bits at 0.
		/// </summary>
		private Byte[] _value, _mask;
		private Int32 _bitLength;

		#endregion // FIELDS

		#region .CTOR

		/// <summary>
		/// Initializes a new instance of BitVector from an existing BitVector.
		/// </summary>
		/// <param name="original">BitVector to copy.</param>
		public BitVector(BitVector original) {
			// Copy bit length and mask length
			_bitLength = original._bitLength;
			// Special case for value and mask arrays with a length of 1
			if (original._value.Length == 1) {
				// A one-element vector takes a direct copy of its single byte and mask, which
				// skips the general array clone.
				_value = new Byte[] { original._value[0] };
				_mask = new Byte[] { original._mask[0] };
				return;
			}

			// Copy value and mask array elements
			_value = _CloneElements(original._value);
			// The mask is cloned as well as the value, so the copy never shares an array with the
			// original and later edits to one cannot show through the other.
			_mask = _CloneElements(original._mask);
		}

		/// <summary>
		/// Initializes a new instance of BitVector with a specific count of bits.
		/// </summary>
		/// <param name="bitLength">Count of bits to contain.</param>
		public BitVector(Int32 bitLength) {
			// Ensure bit length is greater than 0
			if (bitLength <= 0) {
				// Zero or negative lengths are rejected here, so every other member can assume at
				// least one element and a nonzero mask.
				throw new ArgumentException("Bit length must be greater than 0.");
			}

			// Determine number of elements and create arrays
			Int32 elemLength = _GetElementIndex(bitLength-1) + 1;
			// Element count is the index of the top bit plus one. For example, 23 bits gives top
			// bit 22, which is element 2, so 3 bytes are allocated.
			_bitLength = bitLength;
			_value = new Byte[elemLength];
			// The mask covers bits (bitLength-1)..0. For 23 bits it is { 0xFF, 0xFF, 0x7F }.
			_mask = _CreateMask(_bitLength-1, 0);
		}

		/// <summary>
		/// Initializes a new instance of BitVector with a specific bit length and an existing bit value.
		/// </summary>
		/// <param name="bitLength">Bit length.</param>
		/// <param name="original">BitVector whose value is copied.</param>
		public BitVector(Int32 bitLength, BitVector original) : this(bitLength, original._value) { }

		/// <summary>
		/// Input bytes are read little-endian. Extra input bytes beyond the element count are
		/// dropped, missing ones stay 0, and top-byte bits past the length are masked off. For
		/// example, length 4 with 0xAB stores 0x0B.
		/// </summary>
		public BitVector(Int32 bitLength, params Byte[] value) : this(bitLength) {
			// Copy values (constrain loop to arrays so index access is safe while masking each value)
			Int32 loopLength = Math.Min(value.Length, _value.Length);
			for (Int32 i = 0; i < loopLength; i++) {
				// Masking here keeps the invariant that unused high bits are always 0, which
				// comparison, ToBoolean and ToString depend on.
				_value[i] = (Byte) (value[i] & _mask[i]);
			}
		}

		/// <summary>
		/// Initializes a new instance of BitVector from a byte array.
		/// </summary>
		/// <param name="value">Array of bytes.</param>
		public BitVector(params Byte[] value) : this(value.Length*_BYTE_BIT_LENGTH, value) { }

		/// <summary>
		/// Initializes a new instance of BitVector from a ulong value.
		/// </summary>
		/// <param name="bitLength">Length of bits contained.</param>
		/// <param name="value">Value.</param>
		public BitVector(Int32 bitLength, UInt64 value) : this(bitLength, BitConverter.GetBytes(value)) { }

		/// <summary>
		/// Initializes a new instance of BitVector from a uint value.
		/// </summary>
		/// <param name="bitLength">Length of bits contained.</param>
		/// <param name="value">Value.</param>
		public BitVector(Int32 bitLength, UInt32 value) : this(bitLength, BitConverter.GetBytes(value)) { }

		/// <summary>
		/// Initializes a new instance of BitVector from a ushort value.
		/// </summary>
		/// <param name="bitLength">Length of bits contained.</param>
		/// <param name="value">Value.</param>
		public BitVector(Int32 bitLength, UInt16 value) : this(bitLength, BitConverter.GetBytes(value)) { }

		/// <summary>
		/// Initializes a new instance of BitVector from a long value.
		/// </summary>
		/// <param name="bitLength">Length of bits contained.</param>
		/// <param name="value">Value.</param>
		public BitVector(Int32 bitLength, Int64 value) : this(bitLength, BitConverter.GetBytes(value)) { }

		/// <summary>
		/// Initializes a new instance of BitVector from an int value.
		/// </summary>
		/// <param name="bitLength">Length of bits contained.</param>
		/// <param name="value">Value.</param>
		public BitVector(Int32 bitLength, Int32 value) : this(bitLength, BitConverter.GetBytes(value)) { }

		/// <summary>
		/// Initializes a new instance of BitVector from a short value.
		/// </summary>
		/// <param name="bitLength">Length of bits contained.</param>
		/// <param name="value">Value.</param>
		public BitVector(Int32 bitLength, Int16 value) : this(bitLength, BitConverter.GetBytes(value)) { }

		/// <summary>
		/// Initializes a new instance of BitVector from a sbyte value.
		/// </summary>
		/// <param name="bitLength">Length of bits contained.</param>
		/// <param name="value">Value.</param>
		public BitVector(Int32 bitLength, SByte value) : this(bitLength, BitConverter.GetBytes((Int16) value)) { }

		/// <summary>
		/// Initializes a new instance of BitVector from a double value.
		/// </summary>
		/// <param name="bitLength">Length of bits contained.</param>
		/// <param name="value">Value.</param>
		public BitVector(Int32 bitLength, Double value) : this(bitLength, BitConverter.GetBytes(value)) { }

		/// <summary>
		/// Initializes a new instance of BitVector from a float value.
		/// </summary>
		/// <param name="bitLength">Length of bits contained.</param>
		/// <param name="value">Value.</param>
		public BitVector(Int32 bitLength, Single value) : this(bitLength, BitConverter.GetBytes(value)) { }

		/// <summary>
		/// Initializes a new instance of BitVector from a char value.
		/// </summary>
		/// <param name="bitLength">Length of bits contained.</param>
		/// <param name="value">Value.</param>
		public BitVector(Int32 bitLength, Char value) : this(bitLength, BitConverter.GetBytes(value)) { }

		/// <summary>
		/// Initializes a new instance of BitVector from a bool value.
		/// </summary>
		/// <param name="bitLength">Length of bits contained.</param>
		/// <param name="value">Value.</param>
		public BitVector(Int32 bitLength, Boolean value) : this(bitLength) {
			// Set all bits to 1 if true, else all bits to 0
			Byte maskAll = value ? (Byte) 0xFF : (Byte) 0x00;
			// Filling with 0xFF and then masking sets exactly bitLength ones. For example, length
			// 10 with true gives { 0xFF, 0x03 }.
			for (Int32 i = 0; i < _value.Length; i++) {
				_value[i] = (Byte) (maskAll & _mask[i]);
			}
		}

		#endregion // .CTOR

		#region PROPERTIES

		/// <summary>
		/// Gets or sets the bit at a specific bit position.
		/// </summary>
		/// <param name="index">Bit position.</param>
		/// <returns>Value at bit position.</returns>
		public BitVector this[Int32 index] {
			get {
				// A single index is read as a one-bit section; Section rejects a negative index.
				return this[new Section(index, index)];
			}
			set {
				// The single-bit setter copies the low bits of the value into position index, like
				// the range setter.
				this[new Section(index, index)] = value;
			}
		}

		/// <summary>
		/// Gets or sets the bits at a specific range of bit positions.
		/// </summary>
		/// <param name="high">High bit position.</param>
		/// <param name="low">Low bit position.</param>
		/// <returns>Range of bits indicated by the bit positions.</returns>
		public BitVector this[Int32 high, Int32 low] {
			get {
				// The order is high first and then low. Reversing them throws in the Section
				// constructor.
				return this[new Section(high, low)];
			}
			set {
				// Only the low (high-low+1) bits of the assigned value are written; its higher
				// bits are discarded by the section mask.
				this[new Section(high, low)] = value;
			}
		}

		/// <summary>
		/// Gets or sets a Section of the current state.
		/// </summary>
		/// <param name="section">Section to get or set.</param>
		public BitVector this[Section section] {
			// The result has length section.Length, and its bits come from positions High..Low of
			// this vector, moved down to bit 0.
			get {
				// The associated bits in the section are shifted down to bit position 0
				// and copied into a new BitVector.

				// Check section high
				if (section.High >= _bitLength) {
					// ERROR: BitVector.Section high index too high
					throw new ArgumentException("BitVector.Section high bit position must be less than BitVector length.");
				}

				// Special case if array length == 1
				if (_value.Length == 1) {
					// For a single byte the shift result is an Int32, so the Int32 constructor is
					// used. Its mask then trims the result to section.Length. For example, 0xB4
					// with section [5,2] gives 0x2D masked to 4 bits, which is 0xD.
					return new BitVector(section.Length, (_value[0] >> section.Low));
				}

				// Clone elements and shift them down
				Byte[] shifted = _CloneElements(_value);
				// Shifting a copy leaves this instance unchanged. Bits above High are left in
				// shifted, and the constructor with section.Length masks them off.
				_ShiftRight(shifted, section.Low);

				// New BitVector (shift will fill in extra bits with 0s)
				return new BitVector(section.Length, shifted);
			}
			// Bits outside High..Low are kept. Only the positions covered by section.Mask are
			// replaced.
			set {
				// The value is shifted up to the section high bit
				// and then masked by the section.Mask to align to correct position.
				// The section is set and then old bits overlayed with new bits.

				// Check section high
				if (section.High >= _bitLength) {
					// ERROR: BitVector.Section high index too high
					throw new ArgumentException("BitVector.Section high bit position must be less than BitVector length.");
				}

				// Special case if our value and mask arrays are 1 length
				if (_value.Length == 1) {
					// Mask old bits, overlay cloned bits, and add to our value
					_value[0] = (Byte) ((_value[0] & ~section.Mask[0]) | (value._value[0] << section.Low & section.Mask[0]));                    
				}
				else {
					// Create a copy of value to safely shift and mask its value
					Byte[] shifted = new Byte[section.Mask.Length];	// Mask for setting bits will always be as long as target section
					// Section.Mask has (High/8)+1 elements, so shifted covers only as many bytes as
					// reach the section top. Value bytes beyond that are cut off here before
					// shifting.
					Array.Copy(value._value, shifted, Math.Min(value._value.Length, shifted.Length));

					// Shift value up, mask shifted bits (since clone opens "holes"),
					// mask old bits, overlay cloned value bits, and then set our value
					_ShiftLeft(shifted, section.Low);
					// After the left shift, bits below Low are zero-filled and bits above High may
					// still be set. Masking leaves only the section's positions, so the overlay
					// below cannot touch neighbouring bits.
					_MaskElements(shifted, section.Mask);
					for (int i = 0; i < section.Mask.Length; i++) {
						// The loop runs to section.Mask.Length, not _value.Length. Bytes above the
						// section's top element are never read or written.
						_value[i] = (Byte) ((_value[i] & ~section.Mask[i]) | shifted[i]);
					}
				}
			}
		}

		/// <summary>
		/// Gets a new byte-long BitVector holding 1.
		/// </summary>
		public static BitVector ONE {
			get {
				return new BitVector(_BYTE_BIT_LENGTH, 1);
			}
		}

		/// <summary>
		/// Gets a new byte-long BitVector holding 0.
		/// </summary>
		public static BitVector ZERO {
			get {
				return new BitVector(_BYTE_BIT_LENGTH);
			}
		}

		/// <summary>
		/// Gets the count of bits in the BitVector.
		/// </summary>
		public Int32 Length {
			get {
				// This is the bit count, not the byte count. ToBytes returns ceil(Length/8) bytes.
				return _bitLength;
			}
		}

		#endregion // PROPERTIES

		#region METHODS

		/// <summary>
		/// Produces a value indicating a range of bit positions.
		/// </summary>
		/// <param name="high">High bit position.</param>
		/// <param name="low">Low bit position.</param>
		/// <returns>Value indicating a range of bit positions.</returns>
		public static Section CreateSection(Int32 high, Int32 low) {
			return new Section(high, low);
		}

		/// <summary>
		/// Produces a value indicating a single bit position.
		/// </summary>
		/// <param name="index">Bit position.</param>
		/// <returns>Value indicating a single bit position.</returns>
		public static Section CreateSection(Int32 index) {
			return new Section(index, index);
		}

		/// <summary>
		/// Produces a value indicating a range of bit positions from an XElement.
		/// </summary>
		/// <param name="elem">An XML element with which to create the BitVector.Section. This <paramref name="elem"/> must contain either a "Index" attribute
		/// or "High" and "Low" attributes.</param>
		/// <returns>A BitVector.Section with the indicated bit positions.</returns>
		/// <exception cref="System.ArgumentException">The element required attributes are missing.</exception>
		/// <exception cref="System.FormatException">The attributes are not correctly formatted.</exception>
		public static Section CreateSection(XElement elem) {
			// If both forms are present, "Index" takes precedence and High/Low are ignored.
			XAttribute xaIndex = elem.Attribute("Index");
			if (xaIndex != null) {
				// The XAttribute explicit cast to Int32 throws FormatException for non-integer
				// text.
				return CreateSection((Int32) xaIndex);
			}

			XAttribute xaHigh = elem.Attribute("High");
			XAttribute xaLow = elem.Attribute("Low");
			if (xaHigh != null && xaLow != null) {
				// A bound check, such as high >= low or low >= 0, happens in the Section
				// constructor, so a bad pair throws ArgumentException there.
				return CreateSection((Int32) xaHigh, (Int32) xaLow);
			}

			throw new ArgumentException("Element must contain \"Index\" attribute or \"High\" and \"Low\" attributes.");
		}

		/// <summary>
		/// Produces a reversed value of the given BitVector.
		/// </summary>
		/// <returns>Reversed BitVector.</returns>
		public BitVector Reverse() {
			// Bit i goes to bit (Length-1-i) within the vector's own length, not within the byte
			// array. For example, 4-bit 0b0011 becomes 0b1100.
			return new BitVector(_bitLength, _ReverseBits(_value, _bitLength));
		}

		/// <summary>
		/// Produces the underlying byte array of the BitVector.
		/// </summary>
		/// <returns>The underlying byte array of the BitVector.</returns>
		public Byte[] ToBytes() {
			// A copy is returned so that callers cannot break the mask invariant by writing to the
			// internal array.
			Byte[] value = new Byte[_value.Length];
			_value.CopyTo(value, 0);
			return value;
		}

		/// <summary>
		/// Produces a BitVector indicated by the given string in the given base.
		/// </summary>
		/// <param name="valueString">value string</param>
		/// <param name="fromBase">base system of given string</param>
		/// <param name="bitLength">count of bits of the produced BitVector</param>
		/// <returns>BitVector indicated by the given string in the given base.</returns>
		public static BitVector Parse(String valueString, Int32 fromBase, Int32 bitLength) {
			// bitLength must be at least 1 or the constructor throws, so an empty string with the
			// computed length fails.
			BitVector bv = new BitVector(bitLength);
			Int32 baseLength;
			
			// Determine bit length of each element in string
			if (fromBase == 16) {
				// Two hex characters or eight binary characters make up one byte.
				baseLength = 2;
			}
			else if (fromBase == 2) {
				baseLength = _BYTE_BIT_LENGTH;
			}
			else {
				throw new ArgumentException(String.Format("BitVector does not support strings of base {0}. Base must be 2 or 16.", fromBase));
			}

			// Convert string to byte array
			Int32 byteIndex = 0;
			Int32 charCount = valueString.Length;
			// The string is read from its right end, lowest byte first. Characters beyond the byte
			// count are ignored, and a short string leaves the high bytes 0.
			while (byteIndex < bv._value.Length && charCount > 0) {
				// Get characters, either one byte or the remaining chars
				Int32 curCount = Math.Min(baseLength, charCount);
				// A leftover left-hand chunk shorter than a full byte is read as is. For example,
				// "ABC" reads "BC" as 0xBC and then "A" as 0x0A.
				bv._value[byteIndex] = Convert.ToByte(valueString.Substring(charCount - curCount, curCount), fromBase);
				byteIndex++;
				// This subtracts the full chunk width even on the last, short chunk, so charCount
				// can go negative, and that ends the loop.
				charCount -= baseLength;
			}

			// A string wider than the length loses the bits above Length, as the mask requires.
			_MaskElements(bv._value, bv._mask);
			return bv;
		}

		/// <summary>
		/// Produces a BitVector indicated by the given string in the given base.
		/// </summary>
		/// <param name="valueString">value string</param>
		/// <param name="fromBase">base system of given string</param>
		/// <returns>BitVector indicated by the given string in the given base.</returns>
		public static BitVector Parse(String valueString, Int32 fromBase) {
			// For binary input the length equals the character count. For hex it is four bits per
			// character; for example, "1F3" is 12 bits.
			Int32 calcBitLength = valueString.Length;
			if (fromBase == 16) calcBitLength *= 4;

			return BitVector.Parse(valueString, fromBase, calcBitLength);
		}

		/// <summary>
		/// Produces a BitVector indicated by the given string in the given base.
		/// </summary>
		/// <param name="valueString">value string</param>
		/// <returns>BitVector indicated by the given string.</returns>
		public static BitVector Parse(String valueString) {
			// With no base given, the string is read as hexadecimal.
			return BitVector.Parse(valueString, 16);
		}

		/// <summary>
		/// Produces a string representation of the BitVector in the given base.
		/// </summary>
		/// <param name="toBase">Base (2 or 16) to use.</param>
		/// <returns>String representation.</returns>
		public String ToString(Int32 toBase) {
			Int32 strLength;
			Int32 baseLength;
			String sValue = "";

			// Determine bit length of each element in string
			if (toBase == 16) {
				// Hex output has one digit per started nibble. For example, 10 bits gives 3
				// digits.
				strLength = (Int32) Math.Ceiling(_bitLength / 4d);
				baseLength = 2;
			}
			else if (toBase == 2) {
				// Binary output has exactly one digit per bit, with no padding to whole bytes.
				strLength = _bitLength;
				baseLength = _BYTE_BIT_LENGTH;
			}
			else {
				throw new ArgumentException(String.Format("BitVector does not support strings of base {0}. Base must be 2 or 16.", toBase));
			}

			// Convert byte array to string
			for (Int32 i = 0; i < _value.Length; i++) {
				// Convert byte to base string and pad it
				String sTmp = Convert.ToString(_value[i], toBase).PadLeft(baseLength, '0');

				// Prepend to the existing string
				sValue = String.Format("{0}{1}", sTmp, sValue);
			}

			// Leading characters for bits above Length are dropped. Hex digits come out in upper
			// case.
			return sValue.Substring(sValue.Length - strLength, strLength).ToUpper();
		}

		/// <summary>
		/// Produces a Hex string representation of the BitVector.
		/// </summary>
		/// <returns>Hex string representation.</returns>
		public override String ToString() {
			// The default form is hexadecimal, the same form Parse(String) reads.
			return this.ToString(16);
		}

		/// <summary>
		/// Evaluates whether the given object is a BitVector and contains the same value as the current instance.
		/// </summary>
		/// <param name="obj">Object to compare.</param>
		/// <returns>Object evaluates to a BitVector with the same value.</returns>
		public override Boolean Equals(Object obj) {
			// Non-BitVector objects and null become null here, and _Compare then reports them as
			// unequal.
			return this.Equals(obj as BitVector);
		}

		/// <summary>
		/// Returns the hashcode for the BitVector.
		/// </summary>
		/// <returns>The hashcode for the BitVector.</returns>
		/// <remarks>Note that this hash code is NOT unique for all values because
		/// of the object's immutability. That is, any given BitVector value
		/// may be indicated by two different hash codes due to different lengths.
		/// Since the length is intrinsically part of the value, this limitation is
		/// inevitable. However, the docs do indicate a problem if there is no single value hash code.</remarks>
		public override Int32 GetHashCode() {
			// A constant hash is used because equality ignores length. For example, 8-bit 0x05
			// equals 16-bit 0x0005, so any hash built from length or bytes could break the
			// Equals/GetHashCode contract.
			return 1;
		}

		#endregion // METHODS

		#region CLASS

		/// <summary>
		/// Represents a value indicating a range of bit positions.
		/// </summary>
		public class Section {
			#region FIELDS

			/// <summary>
			/// Both positions are absolute bit indexes in the owning vector. The constructor
			/// ensures 0 &lt;= low &lt;= high.
			/// </summary>
			private Int32 _high, _low;
			/// <summary>
			/// The mask spans elements 0..High/8 and has 1s only from bit Low to bit High.
			/// </summary>
			private Byte[] _mask;

			#endregion // FIELDS

			#region .CTOR

			/// <summary>
			/// Initializes a new instance of Section.
			/// </summary>
			/// <param name="high">High bit position.</param>
			/// <param name="low">Low bit position.</param>
			internal Section(Int32 high, Int32 low) {
				// Verify bounds
				if (low < 0) {
					// Only the lower bound is checked here. The upper bound depends on the vector
					// and is checked in the BitVector indexer.
					throw new ArgumentException("BitVector.Section low bit position must be greater than or equal to 0.");
				}
				if (high < low) {
					throw new ArgumentException("BitVector.Section high bit position must be greater than or equal to its low bit position.");
				}

				// Set state
				_high = high;
				_low = low;
				// The mask is built once per Section, so a Section reused for several gets and
				// sets does not rebuild it.
				_mask = BitVector._CreateMask(_high, _low);
			}

			#endregion // .CTOR

			#region PROPERTIES

			/// <summary>
			/// Gets the high bit position value.
			/// </summary>
			public Int32 High {
				get {
					return _high;
				}
			}

			/// <summary>
			/// Gets the low bit position value.
			/// </summary>
			public Int32 Low {
				get {
					return _low;
				}
			}

			/// <summary>
			/// Gets the count of bits covered by this section.
			/// </summary>
			public Int32 Length {
				get {
					// Both ends are inclusive. For example, [7,4] covers 4 bits.
					return (_high - _low) + 1;
				}
			}

			/// <summary>
			/// Gets a byte array mask of the BitVector utilized to mask only this section.
			/// </summary>
			internal Byte[] Mask {
				get {
					// The internal array is returned as is. Callers only read it.
					return _mask;
				}
			}

			#endregion // PROPERTIES
		}

		#endregion // CLASS

		#region HELPERS

		/// <summary>
		/// Produces the value of the array element index from the given bit position.
		/// </summary>
		/// <param name="bit">Bit position.</param>
		/// <returns>Index of element (byte) containing <paramref name="bit"/>.</returns>
		private static Int32 _GetElementIndex(Int32 bit) {
			// This is floor(bit/8). For a negative bit it rounds down, not toward zero; for
			// example, -1 gives -1.
			return (Int32) Math.Floor(bit / (Double) _ELEM_BIT_LENGTH);
		}

		/// <summary>
		/// Produces the value of the bit position within an array element from the given bit position.
		/// </summary>
		/// <param name="bit">Bit position.</param>
		/// <returns>Index of bit of <paramref name="bit"/> within its containing array element (byte).</returns>
		private static Int32 _GetElementBit(Int32 bit) {
			// This is bit % 8. For example, bit 21 is bit 5 of element 2.
			return bit % _ELEM_BIT_LENGTH;
		}

		/// <summary>
		/// Produces a value with set bits from the high position to the low position.
		/// </summary>
		/// <param name="high">High bit position.</param>
		/// <param name="low">Low bit position.</param>
		/// <returns>Value with the bits set between the indicated bit positions in the array element.</returns>
		private static Byte _CreateElementMask(Int32 high, Int32 low) {
			// Check if all bits of element retain value
			Int32 maskLength = (high - low) + 1;
			// A full-byte mask is returned directly, so the general formula below never has to
			// shift by 8.
			if (_ELEM_BIT_LENGTH == maskLength) {
				return 0xFF;
			}

			// Return mask for specific bits of element
			return (Byte) (((1 << maskLength) - 1) << low);
		}

		/// <summary>
		/// Produces a byte array representing the given bit portion.
		/// where each mask element is created from its corresponding bit indicator.
		/// </summary>
		/// <param name="high">High bit position.</param>
		/// <param name="low">Low bit position.</param>
		/// <returns>Mask representing the given bit portion.</returns>
		private static Byte[] _CreateMask(Int32 high, Int32 low) {
			// Get indexing and bit values
			Int32 highPos = _GetElementIndex(high);
			// The array is sized by the high element only, so the bytes below lowPos stay 0.
			Int32 lowPos = _GetElementIndex(low);
			Int32 highBit = _GetElementBit(high);
			// These are bit offsets within their bytes, each in 0..7.
			Int32 lowBit = _GetElementBit(low);

			// Create a mask with values of 0
			Byte[] mask = new Byte[highPos + 1];

			// Check if high mask and low mask are same element
			if (highPos == lowPos) {
				// Set highest bits and lowest bits
				mask[lowPos] = _CreateElementMask(highBit, lowBit);
			}
			else {
				// Set lowest bits of lowest element
				mask[lowPos] = _CreateElementMask(_ELEM_BIT_LENGTH-1, lowBit);
				// Set all bits of elements between lowest element and highest element
				for (Int32 i = lowPos+1; i < highPos; i++) {
					// Bytes strictly between the end bytes are always full.
					mask[i] = 0xFF;
				}
				// Set highest bits of highest element
				mask[highPos] = _CreateElementMask(highBit, 0);
			}

			// For example, high 11 and low 2 give { 0xFC, 0x0F }.
			return mask;
		}

		/// <summary>
		/// Produces a copy of the given byte array.
		/// </summary>
		/// <param name="source">Array to copy.</param>
		/// <returns>Copy of the given array.</returns>
		private static Byte[] _CloneElements(Byte[] source) {
			Byte[] clone = new Byte[source.Length];
			// The copy is element for element, so changes to the clone do not reach the source.
			Array.Copy(source, clone, clone.Length);
			return clone;
		}

		/// <summary>
		/// Shifts a byte array right by the given count of bits.
		/// </summary>
		/// <param name="value">Array of byte values.</param>
		/// <param name="amount">Count of bit positions to shift.</param>
		private static void _ShiftRight(Byte[] value, Int32 amount) {
			// Determine any whole aligned shifts (every 8 count)
			Int32 elemShift = amount / _BYTE_BIT_LENGTH;

			// Determine remaining shift
			Int32 bitShift = amount % _BYTE_BIT_LENGTH;

			// Check whole aligned shift is required
			if (elemShift > 0) {
				// Shift elements
				for (Int32 pos = 0; pos < value.Length - elemShift; pos++) {
					// A whole-byte shift moves element pos+k into pos, low to high, so each source
					// is read before it is overwritten.
					value[pos] = value[pos + elemShift];
				}

				// Clear remaining highest elements
				for (Int32 pos = value.Length - elemShift; pos < value.Length; pos++) {
					// The top elemShift bytes are zero-filled. If amount is 8*Length or more, the
					// loops do not clear every byte.
					value[pos] = 0;
				}
			}

			// Check bit shift is required
			if (bitShift > 0) {
				// Create shift opposite to original shift
				Int32 bitSub = _BYTE_BIT_LENGTH - bitShift;

				// Shift elements by 8 - bitShift, creating a lost value, then shift by bitShift
				for (Int32 pos = 0; pos < value.Length - 1; pos++) {
					// Element pos receives its own high bits moved down plus the low bits of the
					// next element moved up. For example, a shift of 3 with { 0xF0, 0x01 } gives
					// 0x3E in element 0.
					value[pos] = (Byte) ((value[pos + 1] << bitSub) | (value[pos] >> bitShift));
				}
				// Shift highest element
				value[value.Length - 1] = (Byte) ((value[value.Length - 1] >> bitShift));
			}
		}

		/// <summary>
		/// Shifts a byte array left by the given count of bits.
		/// </summary>
		/// <param name="value">Array of byte values.</param>
		/// <param name="amount">Count of bit positions to shift.</param>
		private static void _ShiftLeft(Byte[] value, Int32 amount) {
			// Determine any whole aligned shifts (every 8 count)
			Int32 elemShift = amount / _BYTE_BIT_LENGTH;

			// Determine remaining shift
			Int32 bitShift = amount % _BYTE_BIT_LENGTH;

			// Check whole aligned shift is required
			if (elemShift > 0) {
				// Shift elements
				for (Int32 pos = value.Length - 1; pos >= elemShift; pos--) {
					// The loop runs downward so that each element is read before a lower index
					// overwrites it.
					value[pos] = value[pos - elemShift];
				}

				// Clear remaining lowest elements
				for (Int32 pos = elemShift - 1; pos >= 0; pos--) {
					// The vacated low bytes are cleared.
					value[pos] = 0;
				}
			}

			// Check bit shift is required
			if (bitShift > 0) {
				// Create shift opposite to original shift
				Int32 bitSub = _BYTE_BIT_LENGTH - bitShift;

				// Shift elements by bitShift, creating a lost value, then shift by 8 - bitShift
				for (Int32 pos = value.Length - 1; pos > 0; pos--) {
					// Working from the top down, each element takes the high bitShift bits of the
					// element below it.
					value[pos] = (Byte) ((value[pos] << bitShift) | (value[pos - 1] >> bitSub));
				}
				// Shift lowest element
				value[0] = (Byte) ((value[0] << bitShift));
			}
		}

		/// <summary>
		/// Masks the indicated bits of an existing byte array with a byte array mask.
		/// </summary>
		/// <param name="value">Array of byte values.</param>
		/// <param name="mask">Bytes to mask the values of <paramref name="value"/>.</param>
		private static void _MaskElements(Byte[] value, Byte[] mask) {
			// Mask known bits first
			Int32 i = 0;
			// Only the indexes both arrays share are ANDed.
			for (; i < Math.Min(value.Length, mask.Length); i++) {
				value[i] &= mask[i];
			}

			// Mask our bits for any unknown bits in masking mask
			for (; i < value.Length; i++) {
				// Value elements past the end of the mask are cleared.
				value[i] = 0;
			}
		}

		/// <summary>
		/// Produces a reversed array of the given array.
		/// </summary>
		/// <param name="source">Array to reverse.</param>
		/// <param name="bitLength">Count of bits in the array.</param>
		/// <returns>Reversed array.</returns>
		private static Byte[] _ReverseBits(Byte[] source, Int32 bitLength) {
			// dest is zero-filled and is built only by OR, so every bit below Length has to be
			// written once.
			Byte[] dest = new Byte[source.Length];

			// Get the top index
			Int32 elemIdx = _GetElementIndex(bitLength - 1);
			// The high cursor starts at bit Length-1. The low cursor starts at bit 0.
			Int32 elemBit = _GetElementBit(bitLength - 1);

			// Start searching at pos 0 indexed from the right (lowest bit of lowest byte)
			Int32 testIdx = 0;
			Int32 testBit = 0;

			// Move the bits until the indexes cross
			while (elemIdx > testIdx) {
				// Shift the bits to the opposite destination in one operation
				dest[elemIdx] |= (Byte) (((source[testIdx] >> testBit) & 0x1) << elemBit);
				// Both directions are written in the same pass, so each pair is handled only once.
				dest[testIdx] |= (Byte) (((source[elemIdx] >> elemBit) & 0x1) << testBit);

				// Decrement the from bit and check element
				elemBit = elemBit > 0 ? elemBit - 1 : _ELEM_BIT_LENGTH - 1;

				// Increment the to bit and check element
				testBit = (testBit + 1) % _ELEM_BIT_LENGTH;

				// If the from bit rolls over, dec the element
				if (elemBit == _ELEM_BIT_LENGTH - 1) {
					// The element changes after the wrap because the wrap sets elemBit to 7.
					elemIdx--;
				}

				// If the to bit rolls over, inc the element
				if (testBit == 0) {
					// When the low cursor wraps to bit 0, it moves into the next element.
					testIdx++;
				}
			}

			// If the indexes are equal, then we only have to handle the middle byte(s)
			// Move the bits until the indexes cross; with an odd length they meet on the middle bit,
			// which is copied onto itself
			while (elemBit >= testBit) {
				// Shift the bits to the opposite destination in one operation
				dest[elemIdx] |= (Byte) (((source[testIdx] >> testBit) & 0x1) << elemBit);
				dest[testIdx] |= (Byte) (((source[elemIdx] >> elemBit) & 0x1) << testBit);

				// Decrement the from bit and increment the to bit
				elemBit--;
				testBit++;
			}

			// For example, 10-bit 0x001 gives dest bit 9, which is { 0x00, 0x02 }.
			return dest;
		}

		/// <summary>
		/// Compares two BitVectors and indicates ordinal relation.
		/// </summary>
		/// <param name="bv1">First BitVector.</param>
		/// <param name="bv2">Second BitVector.</param>
		/// <returns>-1 - bv1 &lt; bv2; 0 - bv1 = bv2; 1 - bv1 &gt; bv2</returns>
		private static Int32 _Compare(BitVector bv1, BitVector bv2) {
			// Check reference equality
			if (Object.ReferenceEquals(bv1, bv2)) {
				// Two nulls are equal, and so are two references to the same instance.
				return 0;
			}

			// Check for nulls
			if ((Object) bv1 != null && (Object) bv2 != null) {
				// Compare overlapping elements
				Int32 i = Math.Min(bv1._value.Length, bv2._value.Length);

				// Check non overlapping
				if (bv1._value.Length > bv2._value.Length) {
					for (Int32 j = bv1._value.Length - 1; j >= i; j--) {
						// A nonzero byte past the shorter vector's length makes the longer vector
						// larger. Zero high bytes fall through to the shared bytes.
						if (bv1._value[j] > 0) {
							return 1;
						}
					}
				}
				else if (bv1._value.Length < bv2._value.Length) {
					for (Int32 j = bv2._value.Length - 1; j >= i; j--) {
						if (bv2._value[j] > 0) {
							return -1;
						}
					}
				}

				// Check overlapping elements
				while (--i > -1) {
					// Shared bytes are compared from the most significant down. The first
					// difference decides the result.
					if (bv1._value[i] > bv2._value[i]) {
						return 1;
					}
					else if (bv1._value[i] < bv2._value[i]) {
						return -1;
					}
				}

				// Check equal
				return 0;
			}
			else {
				// No references are equal and one is null, so non-null is greater
				return (Object) bv2 == null ? 1 : -1;
			}
		}

		#endregion // HELPERS

		#region OPERATORS

		#region UNARY

		/// <summary>
		/// Produces a negation copy of the given BitVector.
		/// </summary>
		/// <param name="bv">BitVector to negate.</param>
		/// <returns>Negated copy.</returns>
		public static BitVector operator ~(BitVector bv) {
			// The complement is taken on a copy, so the operand is left unchanged.
			BitVector val = new BitVector(bv);
			for (Int32 i = 0; i < val._value.Length; i++) {
				// The mask keeps the inverted bits inside Length. For example, 4-bit 0b0101 gives
				// 0b1010, not 0xFA.
				val._value[i] = (Byte) (~val._value[i] & val._mask[i]);
			}

			return val;
		}

		/// <summary>
		/// Doubles the given BitVector.
		/// </summary>
		/// <param name="bv">BitVector to double.</param>
		/// <returns>Double of BitVector.</returns>
		public static BitVector operator ++(BitVector bv) {
			// Despite the name, this concatenates the vector with itself and doubles its length;
			// it does not add one. For example, 4-bit 0xA becomes 8-bit 0xAA.
			return bv + bv;
		}

		#endregion //UNARY

		#region BINARY

		/// <summary>
		/// Bitwise ANDs two BitVectors.
		/// </summary>
		/// <param name="bv1">First BitVector.</param>
		/// <param name="bv2">Second BitVector.</param>
		/// <returns>ANDed value of two BitVectors</returns>
		public static BitVector operator &(BitVector bv1, BitVector bv2) {
			BitVector bv;
			Int32 loopCount;

			// Get larger of two vectors and min element count
			if (bv1.Length > bv2.Length) {
				bv = new BitVector(bv1.Length);
				// The result has the greater bit length. Bytes past the shorter vector's element
				// count stay 0, as AND with absent bits.
				loopCount = bv2._value.Length;
			}
			else {
				bv = new BitVector(bv2.Length);
				loopCount = bv1._value.Length;
			}

			// Perform op
			for (Int32 i = 0; i < loopCount; i++) {
				// Both operands already meet the mask invariant, so the AND needs no extra mask.
				bv._value[i] = (Byte) (bv1._value[i] & bv2._value[i]);
			}

			return bv;
		}

		/// <summary>
		/// Bitwise ORs two BitVectors.
		/// </summary>
		/// <param name="bv1">First BitVector.</param>
		/// <param name="bv2">Second BitVector.</param>
		/// <returns>ORed value of two BitVectors</returns>
		public static BitVector operator |(BitVector bv1, BitVector bv2) {
			BitVector bva, bvb;

			// Get larger of two vectors and min value array
			if (bv1.Length > bv2.Length) {
				// The copy of the longer vector receives the OR, so neither operand is changed.
				bva = new BitVector(bv1);
				bvb = bv2;
			}
			else {
				bva = new BitVector(bv2);
				bvb = bv1;
			}

			// Perform op
			for (Int32 i = 0; i < bvb._value.Length; i++) {
				// The shorter operand's bytes fit within its own length, so the result keeps the
				// mask invariant.
				bva._value[i] |= bvb._value[i];
			}

			return bva;
		}

		/// <summary>
		/// Bitwise XORs two BitVectors.
		/// </summary>
		/// <param name="bv1">First BitVector.</param>
		/// <param name="bv2">Second BitVector.</param>
		/// <returns>XORed value of two BitVectors</returns>
		/// <remarks>
		/// If you XOR a value with another value and then XOR the result with that same value once again, you get back the original value.
		/// </remarks>
		public static BitVector operator ^(BitVector bv1, BitVector bv2) {
			BitVector bva, bvb;

			// Get larger of two and min value array
			if (bv1.Length > bv2.Length) {
				// As with OR, the longer vector's copy receives the result.
				bva = new BitVector(bv1);
				bvb = bv2;
			}
			else {
				bva = new BitVector(bv2);
				bvb = bv1;
			}

			// Perform op
			for (Int32 i = 0; i < bvb._value.Length; i++) {
				// Unused high bits are 0 in both operands, so their XOR stays 0.
				bva._value[i] ^= bvb._value[i];
			}

			return bva;
		}

		/// <summary>
		/// Concatenates two BitVectors.
		/// </summary>
		/// <param name="bv1">First BitVector.</param>
		/// <param name="bv2">Second BitVector.</param>
		/// <returns>Concatenated BitVector.</returns>
		public static BitVector operator +(BitVector bv1, BitVector bv2) {
			// Get new vector
			BitVector bv = new BitVector(bv1._bitLength + bv2._bitLength);

			// Add vector 1 to high bits and vector 2 to low bits of bv
			bv[bv._bitLength-1, bv2._bitLength] = bv1;
			// bv2 goes in second, at bits bv2.Length-1..0, so it is written without being shifted.
			bv[bv2._bitLength-1, 0] = bv2;

			return bv;
		}

		/// <summary>
		/// Concatenates a BitVector with itself a given amount of times.
		/// </summary>
		/// <param name="bv">BitVector.</param>
		/// <param name="amount">Count to concatenate.</param>
		/// <returns>Concatenated BitVector.</returns>
		public static BitVector operator *(BitVector bv, Int32 amount) {
			// Get increase in vector
			BitVector bvNew = new BitVector(bv._bitLength * amount);

			// Concatenate n times where n is amount to concatenate
			for (Int32 i = 0; i < bvNew._bitLength; i += bv._bitLength) {
				// Copies are placed bv.Length bits apart, starting from bit 0. For example, 0x5 in
				// 4 bits times 3 gives 0x555.
				bvNew[i+bv._bitLength-1, i] = bv;
			}

			return bvNew;
		}

		/// <summary>
		/// Bit shifts right a BitVector by a given amount.
		/// </summary>
		/// <param name="bv">BitVector.</param>
		/// <param name="amount">Amount to shift (a negative amount shifts left).</param>
		/// <returns>Shifted copy of BitVector.</returns>
		public static BitVector operator >>(BitVector bv, Int32 amount) {
			// Check if shift is positive
			if (amount >= 0) {
				// Copy original BitVector
				BitVector bvNew = new BitVector(bv);

				// Only perform shift if bits are positive
				if (amount > 0) {
					// If shift is longer than overall BitVector length, clear all bits
					if (amount >= bvNew._bitLength) {
						// A shift of Length or more clears every bit. This also keeps _ShiftRight
						// away from shift counts wider than the array.
						Array.Clear(bvNew._value, 0, bvNew._value.Length);
					}

					// Handle special short case for single element arrays
					else if (bvNew._value.Length == 1) {
						// The Int32 result is masked back to one byte, so the bits dropped off the
						// right end are lost.
						bvNew._value[0] = (byte)((bvNew._value[0] >> amount) & bvNew._mask[0]);
					}

					// Handle byte[] arrays
					else {
						_ShiftRight(bvNew._value, amount);
						// Masking again keeps the unused top bits at 0, as the invariant requires.
						_MaskElements(bvNew._value, bvNew._mask);
					}
				}

				return bvNew;
			}
			else {
				// Swap left shift for negative shift
				return bv << Math.Abs(amount);
			}
		}

		/// <summary>
		/// Bit shifts left a BitVector by a given amount.
		/// </summary>
		/// <param name="bv">BitVector.</param>
		/// <param name="amount">Amount to shift.</param>
		/// <returns>Shifted copy of BitVector.</returns>
		public static BitVector operator <<(BitVector bv, Int32 amount) {
			// Check if shift is positive
			if (amount >= 0) {
				// Copy original BitVector
				BitVector bvNew = new BitVector(bv);

				// Only perform shift if bits are positive
				if (amount > 0) {
					// If shift is longer than overall BitVector length, clear all bits
					if (amount >= bvNew._bitLength) {
						// A left shift by Length or more clears every bit, like the right shift.
						Array.Clear(bvNew._value, 0, bvNew._value.Length);
					}

					// Handle special short case for single element arrays
					else if (bvNew._value.Length == 1) {
						// Bits shifted above Length are removed by the mask. For example, 4-bit
						// 0xC << 1 gives 0x8.
						bvNew._value[0] = (byte)((bvNew._value[0] << amount) & bvNew._mask[0]);
					}

					// Handle byte[] arrays
					else {
						_ShiftLeft(bvNew._value, amount);
						// _ShiftLeft can move bits into the unused top bits, and this mask clears
						// them.
						_MaskElements(bvNew._value, bvNew._mask);
					}
				}

				return bvNew;
			}
			else {
				// Swap right shift for negative shift
				return bv >> Math.Abs(amount);
			}
		}

		#endregion // BINARY

		#region COMPARISON

		/// <summary>
		/// Evaluates whether two BitVectors are the same value.
		/// </summary>
		/// <param name="bv1">First BitVector.</param>
		/// <param name="bv2">Second BitVector.</param>
		/// <returns>If the two BitVectors are the same value.</returns>
		public static Boolean operator ==(BitVector bv1, BitVector bv2) {
			// Equality is by value across different lengths. It is null-aware, so bv == null is
			// legal.
			return BitVector._Compare(bv1, bv2) == 0;
		}

		/// <summary>
		/// Evaluates whether two BitVectors are the different values.
		/// </summary>
		/// <param name="bv1">First BitVector.</param>
		/// <param name="bv2">Second BitVector.</param>
		/// <returns>If the two BitVectors are the different value.</returns>
		public static Boolean operator !=(BitVector bv1, BitVector bv2) {
			return BitVector._Compare(bv1, bv2) != 0;
		}

		/// <summary>
		/// Checks whether the first BitVector is greater than or equal to the second BitVector.
		/// </summary>
		/// <param name="bv1">First BitVector.</param>
		/// <param name="bv2">Second BitVector.</param>
		/// <returns>Is greater than or equal to.</returns>
		public static Boolean operator >=(BitVector bv1, BitVector bv2) {
			return BitVector._Compare(bv1, bv2) >= 0;
		}

		/// <summary>
		/// Checks whether the first BitVector is lesser than or equal to the second BitVector.
		/// </summary>
		/// <param name="bv1">First BitVector.</param>
		/// <param name="bv2">Second BitVector.</param>
		/// <returns>Is lesser than or equal to.</returns>
		public static Boolean operator <=(BitVector bv1, BitVector bv2) {
			return BitVector._Compare(bv1, bv2) <= 0;
		}

		/// <summary>
		/// Checks whether the first BitVector is greater than the second BitVector.
		/// </summary>
		/// <param name="bv1">First BitVector.</param>
		/// <param name="bv2">Second BitVector.</param>
		/// <returns>Is greater than.</returns>
		public static Boolean operator >(BitVector bv1, BitVector bv2) {
			return BitVector._Compare(bv1, bv2) > 0;
		}

		/// <summary>
		/// Checks whether the first BitVector is lesser than the second BitVector.
		/// </summary>
		/// <param name="bv1">First BitVector.</param>
		/// <param name="bv2">Second BitVector.</param>
		/// <returns>Is lesser than.</returns>
		public static Boolean operator <(BitVector bv1, BitVector bv2) {
			return BitVector._Compare(bv1, bv2) < 0;
		}

		#endregion // COMPARISON

		#region EXPLICIT

		/// <summary>
		/// Converts a BitVector to a ulong.
		/// </summary>
		/// <param name="bv">BitVector.</param>
		/// <returns>Converted value.</returns>
		/// <exception cref="System.InvalidCastException">BitVector is too large to cast to target primitive type.</exception>
		public static explicit operator UInt64(BitVector bv) {
			// Conversions go through IConvertible, which throws InvalidCastException when Length
			// is too large for the target type.
			return ((IConvertible) bv).ToUInt64(null);
		}

		/// <summary>
		/// Converts a BitVector to a uint.
		/// </summary>
		/// <param name="bv">BitVector.</param>
		/// <returns>Converted value.</returns>
		/// <exception cref="System.InvalidCastException">BitVector is too large to cast to target primitive type.</exception>
		public static explicit operator UInt32(BitVector bv) {
			return ((IConvertible) bv).ToUInt32(null);
		}

		/// <summary>
		/// Converts a BitVector to a ushort.
		/// </summary>
		/// <param name="bv">BitVector.</param>
		/// <returns>Converted value.</returns>
		/// <exception cref="System.InvalidCastException">BitVector is too large to cast to target primitive type.</exception>
		public static explicit operator UInt16(BitVector bv) {
			return ((IConvertible) bv).ToUInt16(null);
		}

		/// <summary>
		/// Converts a BitVector to a byte.
		/// </summary>
		/// <param name="bv">BitVector.</param>
		/// <returns>Converted value.</returns>
		/// <exception cref="System.InvalidCastException">BitVector is too large to cast to target primitive type.</exception>
		public static explicit operator Byte(BitVector bv) {
			return ((IConvertible) bv).ToByte(null);
		}

		/// <summary>
		/// Converts a BitVector to a long.
		/// </summary>
		/// <param name="bv">BitVector.</param>
		/// <returns>Converted value.</returns>
		/// <exception cref="System.InvalidCastException">BitVector is too large to cast to target primitive type.</exception>
		public static explicit operator Int64(BitVector bv) {
			return ((IConvertible) bv).ToInt64(null);
		}

		/// <summary>
		/// Converts a BitVector to an int.
		/// </summary>
		/// <param name="bv">BitVector.</param>
		/// <returns>Converted value.</returns>
		/// <exception cref="System.InvalidCastException">BitVector is too large to cast to target primitive type.</exception>
		public static explicit operator Int32(BitVector bv) {
			return ((IConvertible) bv).ToInt32(null);
		}

		/// <summary>
		/// Converts a BitVector to a short.
		/// </summary>
		/// <param name="bv">BitVector.</param>
		/// <returns>Converted value.</returns>
		/// <exception cref="System.InvalidCastException">BitVector is too large to cast to target primitive type.</exception>
		public static explicit operator Int16(BitVector bv) {
			return ((IConvertible) bv).ToInt16(null);
		}

		/// <summary>
		/// Converts a BitVector to a sbyte.
		/// </summary>
		/// <param name="bv">BitVector.</param>
		/// <returns>Converted value.</returns>
		/// <exception cref="System.InvalidCastException">BitVector is too large to cast to target primitive type.</exception>
		public static explicit operator SByte(BitVector bv) {
			return ((IConvertible) bv).ToSByte(null);
		}

		/// <summary>
		/// Converts a BitVector to a char.
		/// </summary>
		/// <param name="bv">BitVector.</param>
		/// <returns>Converted value.</returns>
		/// <exception cref="System.InvalidCastException">BitVector is too large to cast to target primitive type.</exception>
		public static explicit operator Char(BitVector bv) {
			return ((IConvertible) bv).ToChar(null);
		}

		/// <summary>
		/// Converts a BitVector to a double.
		/// </summary>
		/// <param name="bv">BitVector.</param>
		/// <returns>Converted value.</returns>
		/// <exception cref="System.InvalidCastException">BitVector is too large to cast to target primitive type.</exception>
		public static explicit operator Double(BitVector bv) {
			return ((IConvertible) bv).ToDouble(null);
		}

		/// <summary>
		/// Converts a BitVector to a float.
		/// </summary>
		/// <param name="bv">BitVector.</param>
		/// <returns>Converted value.</returns>
		/// <exception cref="System.InvalidCastException">BitVector is too large to cast to target primitive type.</exception>
		public static explicit operator Single(BitVector bv) {
			return ((IConvertible) bv).ToSingle(null);
		}

		/// <summary>
		/// Converts a BitVector to a bool.
		/// </summary>
		/// <param name="bv">BitVector.</param>
		/// <returns>Converted value.</returns>
		public static explicit operator Boolean(BitVector bv) {
			// This is true when any bit is set. The conversion never throws for size.
			return ((IConvertible) bv).ToBoolean(null);
		}

		#endregion // EXPLICIT

		#region IMPLICIT

		/// <summary>
		/// Converts a ulong to a BitVector.
		/// </summary>
		/// <param name="value">BitVector.</param>
		/// <returns>Converted value.</returns>
		public static implicit operator BitVector(UInt64 value) {
			// The length is 8 bytes times 8 bits, so 64 bits, the full width of the type.
			return new BitVector(_ELEM_BIT_LENGTH * 8, value);
		}

		/// <summary>
		/// Converts a uint to a BitVector.
		/// </summary>
		/// <param name="value">BitVector.</param>
		/// <returns>Converted value.</returns>
		public static implicit operator BitVector(UInt32 value) {
			// The length is 4 bytes, so 32 bits.
			return new BitVector(_ELEM_BIT_LENGTH * 4, value);
		}

		/// <summary>
		/// Converts a ushort to a BitVector.
		/// </summary>
		/// <param name="value">BitVector.</param>
		/// <returns>Converted value.</returns>
		public static implicit operator BitVector(UInt16 value) {
			// The length is 2 bytes, so 16 bits.
			return new BitVector(_ELEM_BIT_LENGTH * 2, value);
		}

		/// <summary>
		/// Converts a byte to a BitVector.
		/// </summary>
		/// <param name="value">BitVector.</param>
		/// <returns>Converted value.</returns>
		public static implicit operator BitVector(Byte value) {
			// The Byte goes to the params Byte[] constructor as a single element, giving 8 bits.
			return new BitVector(_ELEM_BIT_LENGTH * 1, value);
		}

		/// <summary>
		/// Converts a long to a BitVector.
		/// </summary>
		/// <param name="value">BitVector.</param>
		/// <returns>Converted value.</returns>
		public static implicit operator BitVector(Int64 value) {
			// Signed values keep their two's-complement bits. For example, -1L becomes 64 ones.
			return new BitVector(_ELEM_BIT_LENGTH * 8, value);
		}

		/// <summary>
		/// Converts a int to a BitVector.
		/// </summary>
		/// <param name="value">BitVector.</param>
		/// <returns>Converted value.</returns>
		public static implicit operator BitVector(Int32 value) {
			// The Int32 constructor is chosen, giving a 32-bit length.
			return new BitVector(_ELEM_BIT_LENGTH * 4, value);
		}

		/// <summary>
		/// Converts a short to a BitVector.
		/// </summary>
		/// <param name="value">BitVector.</param>
		/// <returns>Converted value.</returns>
		public static implicit operator BitVector(Int16 value) {
			return new BitVector(_ELEM_BIT_LENGTH * 2, value);
		}

		/// <summary>
		/// Converts a sbyte to a BitVector.
		/// </summary>
		/// <param name="value">BitVector.</param>
		/// <returns>Converted value.</returns>
		public static implicit operator BitVector(SByte value) {
			// The SByte constructor widens to Int16. The mask for 8 bits then keeps the low byte
			// only.
			return new BitVector(_ELEM_BIT_LENGTH * 1, value);
		}

		/// <summary>
		/// Converts a char to a BitVector.
		/// </summary>
		/// <param name="value">BitVector.</param>
		/// <returns>Converted value.</returns>
		public static implicit operator BitVector(Char value) {
			// A char is stored as its 16-bit UTF-16 code unit.
			return new BitVector(_ELEM_BIT_LENGTH * 2, value);
		}

		/// <summary>
		/// Converts a double to a BitVector.
		/// </summary>
		/// <param name="value">BitVector.</param>
		/// <returns>Converted value.</returns>
		public static implicit operator BitVector(Double value) {
			// The double's IEEE 754 bit pattern is stored as is, not its numeric value.
			return new BitVector(_ELEM_BIT_LENGTH * 8, value);
		}

		/// <summary>
		/// Converts a float to a BitVector.
		/// </summary>
		/// <param name="value">BitVector.</param>
		/// <returns>Converted value.</returns>
		public static implicit operator BitVector(Single value) {
			return new BitVector(_ELEM_BIT_LENGTH * 4, value);
		}

		/// <summary>
		/// Converts a bool to a BitVector.
		/// </summary>
		/// <param name="value">BitVector.</param>
		/// <returns>Converted value.</returns>
		public static implicit operator BitVector(Boolean value) {
			// A bool becomes a vector of length 1: 1 for true, 0 for false.
			return new BitVector(1, value);
		}

		#endregion // IMPLICIT

		#endregion // OPERATORS

		#region INTERFACES

		/// <summary>
		/// Produces a memberwise copy of the BitVector.
		/// </summary>
		/// <returns>A copy of the BitVector.</returns>
		Object ICloneable.Clone() {
			// The clone is a deep copy made by the copy constructor.
			return new BitVector(this);
		}

		/// <summary>
		/// Compares the current object with another using ordinal sorting.
		/// </summary>
		/// <param name="obj">BitVector to compare with the current instance.</param>
		/// <returns>
		/// ≥1: This instance is greater than theValue or theValue is a null reference (Nothing in Visual Basic).
		/// 0: This instance is equal to theValue.
		/// ≤-1: This instance is less than theValue.
		/// </returns>
		Int32 IComparable.CompareTo(Object obj) {
			// A non-BitVector argument is compared as null, so this instance is always greater
			// than it.
			return this.CompareTo(obj as BitVector);
		}

		/// <summary>
		/// Compares the current object with another using ordinal sorting.
		/// </summary>
		/// <param name="other">BitVector to compare with the current instance.</param>
		/// <returns>
		/// ≥1: This instance is greater than theValue or theValue is a null reference (Nothing in Visual Basic).
		/// 0: This instance is equal to theValue.
		/// ≤-1: This instance is less than theValue.
		/// </returns>
		public Int32 CompareTo(BitVector other) {
			return BitVector._Compare(this, other);
		}

		/// <summary>
		/// Gets TypeCode.Object.
		/// </summary>
		/// <returns>Returns TypeCode.Object.</returns>
		TypeCode IConvertible.GetTypeCode() {
			return TypeCode.Object;
		}

		/// <summary>
		/// Converts the current BitVector to a boolean.
		/// </summary>
		/// <returns>True if any bits are set to 1.</returns>
		Boolean IConvertible.ToBoolean(IFormatProvider provider) {
			return this._value.Any((value) => value != 0);
		}

		/// <summary>
		/// Converts the current BitVector to a byte.
		/// </summary>
		/// <returns>The current instance as a byte.</returns>
		/// <exception cref="System.InvalidCastException">The BitVector is too long.</exception>
		Byte IConvertible.ToByte(IFormatProvider provider) {
			// Check size
			if (this._bitLength <= _BYTE_BIT_LENGTH) {
				// Only Length is checked; the byte goes out as is. A one-element vector meets the
				// mask invariant, so its bits above Length are 0.
				return _value[0];
			}

			// ERROR: Mask too long
			throw new InvalidCastException(String.Format("BitVector of length {0} is too large to cast to a {1}", this._bitLength, typeof(Byte)));
		}

		/// <summary>
		/// Converts the current BitVector to a char.
		/// </summary>
		/// <returns>The current instance as a char.</returns>
		Char IConvertible.ToChar(IFormatProvider provider) {
			// Check size
			if (this._bitLength <= 16) {
				Byte[] bytes = new Byte[2];
				// Elements fill the low bytes little-endian and the upper bytes stay 0. This
				// matches how BitConverter reads on a little-endian platform.
				Array.ConstrainedCopy(this._value, 0, bytes, 0, this._value.Length);
				return BitConverter.ToChar(bytes, 0);
			}

			// ERROR: Mask too long
			throw new InvalidCastException(String.Format("BitVector of length {0} is too large to cast to a {1}", this._bitLength, typeof(Char)));
		}

		/// <summary>
		/// Returns an exception. There is no concept of date time in a BitVector.
		/// </summary>
		/// <returns>An exception.</returns>
		/// <exception cref="System.InvalidCastException">DateTime not supported.</exception>
		DateTime IConvertible.ToDateTime(IFormatProvider provider) {
			throw new InvalidCastException(String.Format("Cannot cast BitVector to a {0}", typeof(DateTime)));
		}

		/// <summary>
		/// Returns an exception. Decimal is too small for BitVectors.
		/// </summary>
		/// <returns>An exception.</returns>
		/// <exception cref="System.InvalidCastException">Decimal not supported.</exception>
		Decimal IConvertible.ToDecimal(IFormatProvider provider) {
			throw new InvalidCastException(String.Format("Cannot cast BitVector to a {0}", typeof(Decimal)));
		}

		/// <summary>
		/// Converts the current BitVector to a double.
		/// </summary>
		/// <returns>The current instance as a double.</returns>
		/// <exception cref="System.InvalidCastException">The BitVector is too long.</exception>
		Double IConvertible.ToDouble(IFormatProvider provider) {
			// Check size
			if (this._bitLength <= 64) {
				Byte[] bytes = new Byte[8];
				Array.ConstrainedCopy(this._value, 0, bytes, 0, this._value.Length);
				// The bits are read as a raw IEEE 754 pattern. A vector shorter than 64 bits fills
				// only the low mantissa bytes.
				return BitConverter.ToDouble(bytes, 0);
			}

			// ERROR: Mask too long
			throw new InvalidCastException(String.Format("BitVector of length {0} is too large to cast to a {1}", this._bitLength, typeof(Double)));
		}

		/// <summary>
		/// Converts the current BitVector to an Int16.
		/// </summary>
		/// <returns>The current instance as an Int16.</returns>
		/// <exception cref="System.InvalidCastException">The BitVector is too long.</exception>
		Int16 IConvertible.ToInt16(IFormatProvider provider) {
			// Check size
			if (this._bitLength <= 16) {
				Byte[] bytes = new Byte[2];
				Array.ConstrainedCopy(this._value, 0, bytes, 0, this._value.Length);
				// A 16-bit vector with its top bit set comes out negative. Shorter vectors are not
				// sign-extended.
				return BitConverter.ToInt16(bytes, 0);
			}

			// ERROR: Mask too long
			throw new InvalidCastException(String.Format("BitVector of length {0} is too large to cast to an {1}", this._bitLength, typeof(Int16)));
		}

		/// <summary>
		/// Converts the current BitVector to an Int32.
		/// </summary>
		/// <returns>The current instance as an Int32.</returns>
		/// <exception cref="System.InvalidCastException">The BitVector is too long.</exception>
		Int32 IConvertible.ToInt32(IFormatProvider provider) {
			// Check size
			if (this._bitLength <= 32) {
				Byte[] bytes = new Byte[4];
				Array.ConstrainedCopy(this._value, 0, bytes, 0, this._value.Length);
				return BitConverter.ToInt32(bytes, 0);
			}

			// ERROR: Mask too long
			throw new InvalidCastException(String.Format("BitVector of length {0} is too large to cast to an {1}", this._bitLength, typeof(Int32)));
		}

		/// <summary>
		/// Converts the current BitVector to an Int64.
		/// </summary>
		/// <returns>The current instance as an Int64.</returns>
		/// <exception cref="System.InvalidCastException">The BitVector is too long.</exception>
		Int64 IConvertible.ToInt64(IFormatProvider provider) {
			// Check size
			if (this._bitLength <= 64) {
				Byte[] bytes = new Byte[8];
				Array.ConstrainedCopy(this._value, 0, bytes, 0, this._value.Length);
				return BitConverter.ToInt64(bytes, 0);
			}

			// ERROR: Mask too long
			throw new InvalidCastException(String.Format("BitVector of length {0} is too large to cast to an {1}", this._bitLength, typeof(Int64)));
		}

		/// <summary>
		/// Converts the current BitVector to an SByte.
		/// </summary>
		/// <returns>The current instance as a SByte.</returns>
		/// <exception cref="System.InvalidCastException">The BitVector is too long.</exception>
		SByte IConvertible.ToSByte(IFormatProvider provider) {
			// Check size
			if (this._bitLength <= _BYTE_BIT_LENGTH) {
				// unchecked turns values 128..255 into negatives. For example, 0xFF gives -1.
				return unchecked((SByte) this._value[0]);
			}

			// ERROR: Mask too long
			throw new InvalidCastException(String.Format("BitVector of length {0} is too large to cast to a {1}", this._bitLength, typeof(SByte)));
		}

		/// <summary>
		/// Converts the current BitVector to an Single.
		/// </summary>
		/// <returns>The current instance as an Single.</returns>
		/// <exception cref="System.InvalidCastException">The BitVector is too long.</exception>
		Single IConvertible.ToSingle(IFormatProvider provider) {
			// Check size
			if (this._bitLength <= 32) {
				Byte[] bytes = new Byte[4];
				Array.ConstrainedCopy(this._value, 0, bytes, 0, this._value.Length);
				return BitConverter.ToSingle(bytes, 0);
			}

			// ERROR: Mask too long
			throw new InvalidCastException(String.Format("BitVector of length {0} is too large to cast to a {1}", this._bitLength, typeof(Single)));
		}

		/// <summary>
		/// Returns a string representation of this BitVector.
		/// </summary>
		/// <param name="provider">Not used.</param>
		/// <returns>A string representation of this BitVector.</returns>
		String IConvertible.ToString(IFormatProvider provider) {
			return this.ToString();
		}

		/// <summary>
		/// Converts the current BitVector to the given type.
		/// </summary>
		/// <param name="conversionType">Type to convert to.</param>
		/// <param name="provider">Format provider.</param>
		/// <returns>The converted value.</returns>
		Object IConvertible.ToType(Type conversionType, IFormatProvider provider) {
			// Convert.ChangeType on this object calls back into the IConvertible members above.
			return Convert.ChangeType(this, conversionType, provider);
		}

		/// <summary>
		/// Converts the current BitVector to an UInt16.
		/// </summary>
		/// <returns>The current instance as an UInt16.</returns>
		/// <exception cref="System.InvalidCastException">The BitVector is too long.</exception>
		UInt16 IConvertible.ToUInt16(IFormatProvider provider) {
			// Check size
			if (this._bitLength <= 16) {
				Byte[] bytes = new Byte[2];
				Array.ConstrainedCopy(this._value, 0, bytes, 0, this._value.Length);
				return BitConverter.ToUInt16(bytes, 0);
			}

			// ERROR: Mask too long
			throw new InvalidCastException(String.Format("BitVector of length {0} is too large to cast to a {1}", this._bitLength, typeof(UInt16)));
		}

		/// <summary>
		/// Converts the current BitVector to an UInt32.
		/// </summary>
		/// <returns>The current instance as an UInt32.</returns>
		/// <exception cref="System.InvalidCastException">The BitVector is too long.</exception>
		UInt32 IConvertible.ToUInt32(IFormatProvider provider) {
			// Check size
			if (this._bitLength <= 32) {
				Byte[] bytes = new Byte[4];
				Array.ConstrainedCopy(this._value, 0, bytes, 0, this._value.Length);
				return BitConverter.ToUInt32(bytes, 0);
			}

			// ERROR: Mask too long
			throw new InvalidCastException(String.Format("BitVector of length {0} is too large to cast to a {1}", this._bitLength, typeof(UInt32)));
		}

		/// <summary>
		/// Converts the current BitVector to an UInt64.
		/// </summary>
		/// <returns>The current instance as an UInt64.</returns>
		/// <exception cref="System.InvalidCastException">The BitVector is too long.</exception>
		UInt64 IConvertible.ToUInt64(IFormatProvider provider) {
			// Check size
			if (this._bitLength <= 64) {
				Byte[] bytes = new Byte[8];
				Array.ConstrainedCopy(this._value, 0, bytes, 0, this._value.Length);
				return BitConverter.ToUInt64(bytes, 0);
			}

			// ERROR: Mask too long
			throw new InvalidCastException(String.Format("BitVector of length {0} is too large to cast to a {1}", this._bitLength, typeof(UInt64)));
		}

		/// <summary>
		/// Indicates whether the current BitVector and specified BitVector are equal.
		/// </summary>
		/// <param name="other">BitVector to compare this BitVector with.</param>
		/// <returns>True if <paramref name="other"/> and the current BitVector are the same value; otherwise, false.</returns>
		public Boolean Equals(BitVector other) {
			return BitVector._Compare(this, other) == 0;
		}

		/// <summary>
		/// Produces a string representation of the BitVector using a custom formatter if the provider supplies one.
		/// </summary>
		/// <param name="format">Format string passed to the custom formatter.</param>
		/// <param name="formatProvider">Provider of a custom formatter.</param>
		/// <returns>A string representation of this BitVector.</returns>
		public String ToString(String format, IFormatProvider formatProvider) {
			if (formatProvider != null) {
				ICustomFormatter formatter = formatProvider.GetFormat(typeof(ICustomFormatter)) as ICustomFormatter;
				if (formatter != null) {
					// The custom formatter receives this vector and the format string. Without a
					// formatter, format is ignored and hex is returned.
					return formatter.Format(format, this, null);
				}
				else {
					return this.ToString();
				}
			}
			else {
				return this.ToString();
			}
		}

		#endregion // INTERFACES
	}
}
