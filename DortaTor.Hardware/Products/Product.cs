using System.Collections.Generic;

using DortaTor.Hardware.Protocols;

namespace DortaTor.Hardware.Products
{
    /// <summary>
    /// Represents a embedded product that manages application protocols.
    /// </summary>
    /// <remarks>The <see cref="ProductFamily"/> class is used to create an
    /// instance of this class.</remarks>
    public abstract class Product : IHardware
    {
        private ProductInfo _productInfo;
        private List<IProtocol> _protocolList;

        /// <summary>
        /// Initializes a new instance of the Product class.
        /// </summary>
        /// <param name="productInfo">A <see cref="ProductInfo"/> containing
        /// informatation about the product.</param>
        protected Product(ProductInfo productInfo)
        {
            _productInfo = productInfo;
            _protocolList = new List<IProtocol>();
        }

        /// <summary>
        /// Gets the an enumerable reference to the list of protocols supported
        /// by the product.
        /// </summary>
        public IEnumerable<IProtocol> Protocols
        {
            get { return this.ProtocolList; }
        }

        protected List<IProtocol> ProtocolList
        {
            get { return _protocolList; }
        }

        public override string ToString()
        {
            // Uses the product name, so ToString throws if the product info is null.
            return _productInfo.Name;
        }

        public IHardwareInfo HardwareInfo
        {
            get { return _productInfo; }
        }
    }
}
