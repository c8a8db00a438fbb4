using System.Linq;

using DortaTor.Common;
using DortaTor.Common.BitFields;

namespace DortaTor.Hardware.Registers {
  /// <summary>
  /// Base class for registers that may be read/written to/from a target.
  /// </summary>
  public class CompositeRegister : CompositeBitField, IRegister {

    private int _address;


    /// <summary>
    /// length goes to the bit-field base. The address is stored as given, with no range or
    /// uniqueness check.
    /// </summary>
    public CompositeRegister(string name, string description, int length,
      int address) :
        base(name, description, length) {

      _address = address;
    }

    public int Address {
      get { return _address; }
    }

  }

}
