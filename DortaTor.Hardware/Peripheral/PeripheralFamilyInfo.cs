using System;

using DortaTor.Common;
using DortaTor.Common.Xml;

namespace DortaTor.Hardware.Peripheral
{
    /// <summary>
    /// Represents a family of similar hardware devices.
    /// </summary>
    /// <remarks>This class provides the base information for determining the
    /// type of hardware that the system is connect to.</remarks>
    public class PeripheralFamilyInfo : IHardwareFamilyInfo
    {
        string _familyID;
        string _name;
        string _description;

        /// <summary>
        /// Initializes a new instance of the <see cref="PeripheralFamilyInfo"/> 
        /// class.
        /// </summary>
        /// <param name="familyID">A string containing the ID of the
        /// <see cref="PeripheralFamily"/> class that this object describes.
        /// </param>
        /// <param name="name">A string containing the name of the 
        /// <see cref="PeripheralFamily"/> class that this object describes.
        /// </param>
        /// <param name="description">A string containing the description of the 
        /// <see cref="PeripheralFamily"/> class that this object describes.
        /// </param>
        public PeripheralFamilyInfo(string familyID, string name,
            string description)
        {
            _familyID = familyID;
            _name = name;
            _description = description;
        }

        /// <summary>
        /// Gets the ID of the <see cref="IPeripheralHardware"/> family.
        /// </summary>
        /// <remarks>This property is particulary useful for determining the
        /// type of hardware found in the system.</remarks>
        public string FamilyID
        {
            get { return _familyID; }
        }

        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// Gets the descriptive information of the class that this
        /// object describes.
        /// </summary>
        public string Description
        {
            get { return _description; }
        }

        /// <summary>
        /// Gets a reference to an <see cref="IExternalResource"/> object if
        /// one of the specified type is supported; otherwise, null.
        /// </summary>
        /// <param name="resourceType">A Type object used to specify the 
        /// resource to find in this object's collection of external
        /// resources.</param>
        /// <returns>Reference to an <see cref="IExternalResource"/> object
        /// that matches the type requested; otherwise, null.</returns>
        public virtual IExternalResource GetExternalResource(Type resourceType)
        {
            // Always null, whatever type is requested; derived classes may override this.
            return null;
        }
    }
}
