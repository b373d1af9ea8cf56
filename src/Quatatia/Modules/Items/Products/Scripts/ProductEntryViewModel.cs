/*
 * Shows one product entry as an image and an "Nx" amount, hiding itself while no entry is set.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Items.Products
{
    public class ProductEntryViewModel : ViewModelBehavior
    {
        public ProductImage ProductImage;
        public Text Count;
        private VOProductEntry _productEntry;

        public VOProductEntry ProductEntry
        {
            get { return _productEntry; }
            // Every assignment refreshes the view, including assigning null, which hides it.
            set
            {
                _productEntry = value;
                Refresh();
            }
        }

        protected virtual void Refresh()
        {
            if (ProductEntry == null)
            {
                gameObject.SetActive(false);
            }
            else
            {
                gameObject.SetActive(true);
                if (ProductImage != null)
                {
                    ProductImage.Product = ProductEntry.ProductTemplate;
                }

                if (Count != null)
                {
                    // An entry with amount 3 shows "3x".
                    Count.text = ProductEntry.Amount + "x";
                }
            }
        }
    }
}
