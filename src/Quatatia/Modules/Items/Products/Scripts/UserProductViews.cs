/*
 * A base for subviews that each show one kind of user-product info. Assigning Product refreshes
 * the subview. The generic subclass shows itself only when the product's Info is of its type, and
 * passes the cast info to RefreshView.
 */
using GalsaNia.Quatatia.Modules.Items.Products.UserProductInfo;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;

namespace GalsaNia.Quatatia.Modules.Items.Products.Scripts
{
    public abstract class BaseUserProductView : ViewModelBehavior
    {
        internal abstract void Refresh();

        protected IUserProduct _product;

        public IUserProduct Product
        {
            get { return _product; }
            set
            {
                _product = value;
                Refresh();
            }
        }
    }

    public abstract class BaseUserProductView<ProductInfo> : BaseUserProductView
        where ProductInfo : IUserProductInfo
    {
        protected abstract void RefreshView(ProductInfo productInfo);

        internal override void Refresh()
        {
            // A null Info fails this type test as well, so the view hides. _product itself must be
            // non-null.
            if (!(_product.Info is ProductInfo))
            {
                gameObject.SetActive(false);
            }
            else
            {
                gameObject.SetActive(true);
                RefreshView((ProductInfo) _product.Info);
            }
        }
    }
}
