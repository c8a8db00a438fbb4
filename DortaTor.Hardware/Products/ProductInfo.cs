using System;
using System.Xml.Linq;

using DortaTor.Common;
using DortaTor.Common.Xml;
using DortaTor.Common.Net;

namespace DortaTor.Hardware.Products
{
    /// <summary>
    /// Represents information about a product.
    /// </summary>
    public class ProductInfo : IHardwareInfo
    {
        private string _hardwareID;
        private string _name;
        private string _description;
        private WebResource _productPage;

        private ProductFamily _family;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProductInfo"/> class.
        /// </summary>
        /// <param name="family">A <see cref="ProductFamily"/> reference for
        /// the family that this product is associated with.</param>
        /// <param name="hardwareID">A string containing hardwareID that
        /// identify this object.</param>
        /// <param name="name">A string containing the product name.</param>
        /// <param name="description">A string containing the product description.</param>
        /// <param name="productPage">Reference to a <see cref="WebResource"/> 
        /// object that points to a page that contains information about this
        /// product.</param>
        public ProductInfo(ProductFamily family, string hardwareID, string name,
            string description, WebResource productPage)
        {
            _family = family;
            _hardwareID = hardwareID;
            _name = name;
            _description = description;
            _productPage = productPage;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProductInfo"/>
        /// class using a hardwareID as its name.
        /// </summary>
        /// <param name="family">A <see cref="ProductFamily"/> reference for
        /// the family that this product is associated with.</param>
        /// <param name="hardwareID">A string containing hardwareID that
        /// identify this object.</param>
        public ProductInfo(ProductFamily family, string hardwareID)
            : this(family, hardwareID, hardwareID, "", null) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProductInfo"/>
        /// class using an XML element.
        /// </summary>
        /// <param name="family">A <see cref="ProductFamily"/> reference for
        /// the family that this product is associated with.</param>
        /// <param name="element">XML element describing the product information.</param>
        public ProductInfo(ProductFamily family, XElement element)
        {
            _family = family;
            _hardwareID = XAttributeReader.ReadString(element, "HardwareID");
            // Name falls back to the hardware ID and description to an empty string when those
            // attributes are absent.
            _name = XAttributeReader.ReadString(element, "Name", _hardwareID);
            _description = XAttributeReader.ReadString(element, "Description", "");
            // XML-described products never get a product page, so GetExternalResource returns null
            // for them.
            _productPage = null;
        }

        /// <summary>
        /// Gets the
        /// <see cref="ProductFamily"/> object associated with this product.
        /// </summary>
        public ProductFamily Family
        {
            get { return _family; }
        }

        /// <summary>
        /// Gets the 
        /// <see cref="WebResource"/> object associated with a webpage for this 
        /// product.
        /// </summary>
        public WebResource ProductPage
        {
            get { return _productPage; }
        }

        IHardwareFamily IHardwareInfo.Family
        {
            get { return this.Family; }
        }

        /// <summary>
        /// Gets a string containing the ID used to create the product.
        /// </summary>
        public string HardwareID
        {
            get { return _hardwareID; }
        }

        public string Name
        {
            get { return _name; }
        }

        public string Description
        {
            get { return _description; }
        }

        public virtual IExternalResource GetExternalResource(Type resourceType)
        {
            // Returns the product page only for WebResource, which may still be null.
            return (resourceType.Equals(typeof(WebResource))) ?
                _productPage : null;
        }
    }
}
