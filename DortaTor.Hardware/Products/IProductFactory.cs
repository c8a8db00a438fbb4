/*
 * Builds a Product from the product information it is given.
 */
namespace DortaTor.Hardware.Products
{
    public interface IProductFactory
    {
        Product CreateProduct( ProductInfo productInfo );
    }
}
