/*
 * A product card driven by a user product. The card's shop info comes from the template's
 * extension data, and each user-info subview receives the user product itself.
 */
namespace GalsaNia.Quatatia.Modules.Items.Products.Scripts
{
    public class UserProductCardView : ProductCardView
    {
        public BaseUserProductView[] UserProductViews;

        private IUserProduct _userProduct;

        public IUserProduct UserProduct
        {
            get { return _userProduct; }
            set
            {
                _userProduct = value;
                // Null clears and hides the card. Otherwise the product's template must be
                // non-null. SetData then calls the overridden Refresh below.
                SetData(_userProduct == null ?null: _userProduct.ProductTemplate.GetExtensionData<Shop.ProductShopInfo>());
            }
        }

        protected override void Refresh()
        {
            // The base card is refreshed first, then every subview gets the current user product.
            base.Refresh();
            foreach (var userProductView in UserProductViews)
            {
                userProductView.Product = _userProduct;
            }
        }
    }
}
