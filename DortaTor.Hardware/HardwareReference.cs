/*
 * Holds a pair of family and hardware identifiers, serialized as XML attributes, and tests whether
 * a given hardware description carries the same pair. The parameterless constructor lets
 * XmlSerializer create an instance with empty identifiers before it fills the properties.
 */
using System.Xml;
using System.Xml.Serialization;

using DortaTor.Common;

namespace DortaTor.Hardware {
  /// <summary>
  /// Represents a unique hardware's reference (and its parent family's reference),
  /// that can be used to find the appropriate IHardwareInfo implementation.
  /// </summary>
  [XmlRoot]
  public class HardwareReference {

    private string _familyID;

    private string _hardwareID;

    public HardwareReference()
      : this(string.Empty, string.Empty) {
    }

    public HardwareReference(string familyID, string hardwareID) {
      _familyID = familyID;
      _hardwareID = hardwareID;
    }

    #region XML Serialization Properties

    [XmlAttribute]
    public string FamilyID {
      get {
        return _familyID;
      }
      set {
        _familyID = value;
      }
    }

    [XmlAttribute]
    public string HardwareID {
      get {
        return _hardwareID;
      }
      set {
        _hardwareID = value;
      }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Compares with string.Equals, so the match is ordinal and case-sensitive; both stored
    /// identifiers must be non-null, since Equals is called on them.
    /// </summary>
    public bool IsMatch(IHardwareInfo hardwareInfo) {
      return (_familyID.Equals(hardwareInfo.Family.FamilyInfo.FamilyID)
        && _hardwareID.Equals(hardwareInfo.HardwareID));
    }

    #endregion

  }


}
