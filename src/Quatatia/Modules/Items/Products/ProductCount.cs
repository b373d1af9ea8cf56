/*
 * Plain data pairing a product template with an amount and optional override text, plus a
 * user-held count in the subclass.
 */
namespace GalsaNia.Quatatia.Modules.Items.Products
{
    public class ProductCount
    {
        public IProductTemplate Product;
        public int Count;
        public string UnlockableProductText;
    }

    public class ProductUserCount : ProductCount
    {
        public int UserCount;
    }
}
