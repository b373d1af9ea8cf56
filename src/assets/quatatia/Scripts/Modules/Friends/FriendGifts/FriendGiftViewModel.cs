/*
 * Shows one received gift as a product card with the sender's name, and hides itself when no gift
 * is assigned. Assigning Gift redraws the view straight away. Clicks are passed up the hierarchy
 * as a "ProductSelected" message that carries this component.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Shop;
using GalsaNia.Quatatia.Modules.Notifications;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Friends.FriendGifts
{
    public class FriendGiftViewModel : MonoBehaviour
    {
        public ProductCardView CardView;
        public Text Name;
        public Canvas Canvas;

        private FriendGift _gift;

        /// <summary>
        /// Setting the property is the only thing that calls Refresh, so assigning the same gift
        /// again also redraws the view.
        /// </summary>
        public FriendGift Gift
        {
            get
            {
                return _gift;
            }
            set
            {
                _gift = value;
                Refresh();
            }
        }

        public void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
        {
            // SendMessageUpwards calls ProductSelected on this object and its ancestors, and
            // DontRequireReceiver keeps the call silent when none of them has that method.
            SendMessageUpwards("ProductSelected", this, SendMessageOptions.DontRequireReceiver);
        }

        public void OnClick()
        {
            SendMessageUpwards("ProductSelected", this, SendMessageOptions.DontRequireReceiver);
        }

        private void Refresh()
        {
            if (Gift == null)
            {
                gameObject.SetActive(false);
                return;
            }
            else
            {
                gameObject.SetActive(true);
            }

            // A product without shop info leaves CardView untouched, so the card keeps whatever
            // data it was last given.
            if (Gift.Product.HasExtensionData<ProductShopInfo>())
            {
                CardView.SetData(Gift.Product.GetExtensionData<ProductShopInfo>());   
            }

            Name.text = Gift.UserName;

            // Canvas is optional. When it is set, its sorting override is switched off on every
            // refresh.
            if(Canvas != null)
                Canvas.overrideSorting = false;
        }
    }

    public class FriendGift
    {
        public string UserName { get; set; }
        public IProductTemplate Product { get; set; }
    }
}
