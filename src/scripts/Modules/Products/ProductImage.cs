/*
 * Shows a product's sprite through the shared ProductUtils cache. With no product, it shows the
 * placeholder icon, or hides the image when there is none.
 */
using GalsaNia.Quatatia.Modules.Items.Products;
using UnityEngine;
using UnityEngine.UI;

public class ProductImage : MonoBehaviour
{
    public Image Image;
    public Sprite PlaceholderIcon;
    IProductTemplate product;

    public IProductTemplate Product
    {
        get { return product; }
        set
        {
            product = value;
            Refresh();
        }
    }

    private void Refresh()
    {
        if (Product != null)
        {
            Image.gameObject.SetActiveWithCheck(true);
            Image.sprite = GetProductImageSprite(Product);
        }
        else
        {
            // The sprite is assigned even when the image is hidden, so it becomes null when there
            // is no placeholder.
            Image.gameObject.SetActiveWithCheck(PlaceholderIcon != null);
            Image.sprite = PlaceholderIcon;
        }
    }

    /// <summary>
    /// Subclasses can override this to take the sprite from another source.
    /// </summary>
    protected virtual Sprite GetProductImageSprite(IProductTemplate product)
    {
        return ProductUtils.GetProductImageSprite(product);
    }
}
