using System;
using System.Collections.Generic;
using System.Linq;


namespace DortaTor.Hardware.Products
{
    /// <summary>
    /// Manages a collection of product families.
    /// </summary>
    public sealed class ProductManager : IHardwareManager, IHardwareFactory, IProductFactory
    {
        private readonly List<ProductFamily> _families;

        /// <summary>
        /// Initializes a new instance of the ProductManager class.
        /// </summary>
        private ProductManager()
        {
            _families = new List<ProductFamily>();
        }

        /// <summary>
        /// Gets a reference that enables configuration to add product families
        /// to the manager.
        /// </summary>
        public List<ProductFamily> Families
        {
            get { return _families; }
        }

        public Product CreateProduct(ProductInfo productInfo)
        {
            foreach (ProductFamily family in _families)
            {
                // Families are compared by Equals, so a product whose family was never added to
                // Families gives null.
                if (family.Equals(productInfo.Family))
                {
                    // A null productInfo throws here, and so does a non-ProductInfo passed through
                    // CreateHardware.
                    return family.CreateProduct(productInfo);
                }
            }
            return null;
        }

        IHardware IHardwareFactory.CreateHardware(IHardwareInfo hardwareInfo)
        {
            return this.CreateProduct(hardwareInfo as ProductInfo);
        }

        IEnumerable<IHardwareFamily> IHardwareManager.Families
        {
            get { return (from f in _families select (IHardwareFamily)f); }
        }
    }
}
