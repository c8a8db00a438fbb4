using System.Linq;

using DortaTor.Common;
using DortaTor.Common.BitFields;

namespace DortaTor.Hardware.Registers {
  /// <summary>
  /// Simple register that may be read/written to/from a target.
  /// </summary>
  public class SimpleRegister : SimpleBitField, IRegister {

    private int _address;


    /// <summary>
    /// Creates a SimpleRegister object.
    /// </summary>
    /// <param name="address">
    /// The register's unique address.
    /// </param>
    /// <param name="defaultData">
    /// The register's default data.
    /// </param>
    public SimpleRegister(int address, BitVector defaultData)
      : this(string.Format("0x{0:X8}", address), "", address, defaultData) {
    }

    /// <summary>
    /// The address-only overload names the register by its address as eight uppercase hex digits,
    /// with an empty description. For example, address 26 gives "0x0000001A".
    /// </summary>
    public SimpleRegister(string name, string description, int address,
      BitVector defaultData) :
        base(name, description, defaultData) {

      _address = address;
    }

    public int Address {
      get { return _address; }
    }

  }

}
