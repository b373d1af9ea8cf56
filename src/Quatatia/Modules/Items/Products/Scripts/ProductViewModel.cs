/*
 * A view for a single product template showing its name, image, rarity border and a part icon.
 * Assigning Template refreshes the view. With no template, the placeholder is shown when one
 * exists; otherwise the whole object is hidden, and the image is cleared in both cases. With a
 * template, the placeholder is hidden, or the object is shown when there is no placeholder, and
 * each assigned widget is filled.
 */
using GalsaNia.Quatatia.Modules.Items.Products.Convertibles;
using GalsaNia.Quatatia.Modules.Items.Products.Scripts;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Items.Products
{
    public class ProductViewModel : ViewModelBehavior
    {
        public ProductImage ProductImage;
        public Image Placeholder;
        public Text Name;
        public RarityBorder RarityBorder;
        public Image PartImage;
        protected IProductTemplate _template;

        public IProductTemplate Template
        {
            get { return _template; }
            set
            {
                _template = value;
                Refresh();
            }
        }

        protected virtual void Refresh()
        {
            if (Template == null)
            {
                // When a placeholder exists, this object stays active and only the placeholder
                // toggles.
                if (Placeholder != null)
                {
                    Placeholder.gameObject.SetActive(true);
                }
                else
                {
                    gameObject.SetActive(false);
                }

                if (ProductImage != null)
                {
                    ProductImage.Product = null;
                }
            }
            else
            {
                if (Placeholder != null)
                {
                    Placeholder.gameObject.SetActive(false);
                }
                else
                {
                    gameObject.SetActive(true);
                }

                if (Name != null)
                {
                    Name.text = Template.Translation;
                }

                if (ProductImage != null)
                {
                    // The image object is activated explicitly here, because ProductImage's own
                    // Refresh only toggles its inner Image.
                    ProductImage.gameObject.SetActive(true);
                    ProductImage.Product = Template;
                }

                if (RarityBorder != null)
                {
                    RarityBorder.Rarity = Template.Rarity;
                }

                if (PartImage != null)
                {
                    // The part icon appears only for templates that carry convertible extension
                    // data.
                    PartImage.gameObject.SetActive(Template.HasExtensionData<ConvertibleProductExtension>());
                }
            }
        }
    }
}
