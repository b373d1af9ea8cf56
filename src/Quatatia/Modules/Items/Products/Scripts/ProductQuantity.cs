/*
 * Shows a product image with a count label, formatted either as "userCount/count" or "countx".
 * Optional override text replaces that label, and the label turns red while the user holds fewer
 * than the count.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Items.Products.Scripts
{
    public class ProductQuantity : MonoBehaviour
    {
        public Text Count;
        public ProductImage Image;
        private ProductUserCount _productCount;
        private Color _textColor;

        public bool HighlightValidCount = true;
        public bool ShowUserCount = true;

        public ProductUserCount ProductCount
        {
            get { return _productCount; }
            set
            {
                _productCount = value;
                Refresh();
            }
        }

        void Awake()
        {
            // Keeps the label's original color so the highlight can restore it. Count must be
            // assigned before Awake runs.
            _textColor = Count.color;
        }

        protected virtual void Refresh()
        {
            if (ProductCount == null)
            {
                gameObject.SetActiveWithCheck(false);
            }
            else
            {
                gameObject.SetActiveWithCheck(true);
                if (Count != null)
                {
                    // With UserCount 2 and Count 5, the label reads "2/5". With ShowUserCount off,
                    // it reads "5x".
                    Count.text = !ShowUserCount ? ProductCount.Count + "x" : ProductCount.UserCount + "/" + ProductCount.Count;
                }

                // Any non-null override replaces the count text just written, although the color
                // highlight below still applies.
                if (_productCount.UnlockableProductText != null)
                {
                    Count.text = _productCount.UnlockableProductText;
                }

                if (Image != null)
                {
                    Image.Product = ProductCount.Product;
                }

                if (HighlightValidCount)
                {
                    // 2 held against 5 needed turns the label red. 5 of 5 restores the original
                    // color.
                    Count.color = ProductCount.UserCount < ProductCount.Count ? Color.red : _textColor;
                }
            }
        }
    }
}
