using System;
using System.Collections.Generic;
using System.Linq;

namespace DortaTor.Hardware.Products
{
    /// <summary>
    /// Represents a family of similar products.
    /// </summary>
    public abstract class ProductFamily : IHardwareFamily, IHardwareFactory, IProductFactory
    {
        private readonly ProductFamilyInfo _familyInfo;
        private readonly List<ProductInfo> _productInfoList;

        /// <summary>
        /// Initializes a new instance of the ProductFamily class.
        /// </summary>
        /// <param name="familyInfo">A <see cref="ProductFamilyInfo"/> 
        /// containing information about the family of products supported by
        /// the class derived from this class."/></param>
        protected ProductFamily(ProductFamilyInfo familyInfo)
        {
            _familyInfo = familyInfo;
            _productInfoList = new List<ProductInfo>();
        }

        /// <summary>
        /// Gets the <see cref="ProductFamilyInfo"/> containing information
        /// about the family products supported by the class derived from 
        /// this class.
        /// </summary>
        public ProductFamilyInfo FamilyInfo
        {
            get { return _familyInfo; }
        }

        /// <summary>
        /// Gets an enumerable collection of ProductInfo objects that provide
        /// information for all of the family's products that the class
        /// supports.
        /// </summary>
        public IEnumerable<ProductInfo> AllProductInfo
        {
            get { return _productInfoList; }
        }

        protected List<ProductInfo> ProductInfoList
        {
            get { return _productInfoList; }
        }

        /// <summary>
        /// Creates a product for the <see cref="ProductFamily"/> class using
        /// a hardwareID string.
        /// </summary>
        /// <param name="hardwareID">A string containing the hardwareID of the
        /// product to create.</param>
        /// <returns>A reference to a <see cref="Product"/> object to create.
        /// </returns>
        public Product CreateProduct(string hardwareID)
        {
            // Matching is exact and case-sensitive; with duplicate IDs the first entry wins, and a
            // null entry ID throws here.
            ProductInfo productInfo = (from pi in _productInfoList
                                        where pi.HardwareID.Equals(hardwareID)
                                        select pi).FirstOrDefault();
            // Returns null when no product has the given hardware ID.
            return (productInfo != null) ? CreateProduct(productInfo) : null;
        }

        public abstract Product CreateProduct(ProductInfo productInfo);

        IHardwareFamilyInfo IHardwareFamily.FamilyInfo
        {
            get { return this.FamilyInfo; }
        }

        IEnumerable<IHardwareInfo> IHardwareFamily.AllHardwareInfo
        {
            get { return (from pi in this.AllProductInfo select (IHardwareInfo)pi); }
        }

        /// <summary>
        /// Non-ProductInfo arguments become null through the as cast and are passed on unchanged to
        /// CreateProduct.
        /// </summary>
        IHardware IHardwareFactory.CreateHardware(IHardwareInfo hardwareInfo)
        {
            return this.CreateProduct(hardwareInfo as ProductInfo);
        }
    }
}
