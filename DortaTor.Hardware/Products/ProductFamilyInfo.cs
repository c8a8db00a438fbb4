using System;

using DortaTor.Common;
using DortaTor.Common.Net;

namespace DortaTor.Hardware.Products
{
    /// <summary>
    /// Represents information about a family of similar products.
    /// </summary>
    public class ProductFamilyInfo : IHardwareFamilyInfo
    {
        private string _familyID;
        private string _name;
        private string _description;
        private WebResource _familyPage;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProductFamilyInfo"/> 
        /// class.
        /// </summary>
        /// <param name="familyID">A string containing the ID of the
        /// <see cref="ProductFamily"/> class that this object describes.</param>
        /// <param name="name">A string containing the name of the 
        /// <see cref="ProductFamily"/> class that this object describes.</param>
        /// <param name="description">A string containing the name of the 
        /// <see cref="ProductFamily"/> class that this object describes.</param>
        /// <param name="familyPage">A WebResource object referencing the
        /// webpage of the product family.</param>
        public ProductFamilyInfo(string familyID, string name,
            string description, WebResource familyPage)
        {
            _familyID = familyID;
            _name = name;
            _description = description;
            _familyPage = familyPage;
        }

        /// <summary>
        /// Gets the ID of the <see cref="Product"/> family.
        /// </summary>
        /// <remarks>This property is particularly useful for determining the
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
        /// Gets the descriptive information about the product family that
        /// this object describes.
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
            // Only WebResource is supported; any other type gives null, and a null resourceType
            // throws.
            return (resourceType.Equals(typeof(WebResource))) ?
                _familyPage : null;
        }
    }
}
