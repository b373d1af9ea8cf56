/*
 * A shop view model previewing one item. Assigning `Item` refreshes the view at once, switching
 * between an empty state for null and a filled state with icon and name. `SetCount` shows a
 * remaining count such as "3x", or a completion check at zero. The price list it supplies holds
 * only the item's own price.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Input;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Quatatia.Modules.Construction.Input;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Modules.Shop.Scripts;
using GalsaNia.Quatatia.Modules.Templates;

namespace GalsaNia.Quatatia.Modules.Events.Scripts{
    public class EventItemPreviewViewModel : ShopBaseViewModel
    {
        public GameObject EmptyState;
        public GameObject FilledState;
        public Text Count;
        public GameObject CompleteCheck;
        public GameObject CountNode;

        private IShopItem _item;


        public IShopItem Item
        {
            get { return _item; }
            // The setter refreshes immediately, so assigning null switches to the empty state.
            set { _item = value; Refresh(); }
        }

        public void SetCount(int value)
        {
            // Zero hides the count and shows the check. Any other value, negative ones included,
            // is shown as, for example, 3 → "3x".
            if (value == 0)
            {
                CountNode.SetActive(false);
                CompleteCheck.SetActive(true);
            }
            else
            {
                CountNode.SetActive(true);
                CompleteCheck.SetActive(false);
                Count.text = "" + value + "x";
            }
        }

        protected override void Refresh()
        {
            base.Refresh();
            if (Item == null)
            {
                FilledState.SetActive(false);
                EmptyState.SetActive(true);
            }
            else
            {
                FilledState.SetActive(true);
                EmptyState.SetActive(false);
                Icon.sprite = Item.Icon;
                // `Name` is optional on this view. A missing label is skipped.
                if (Name != null)
                {
                    Name.text = Item.Translation;
                }
            }
        }

        protected override IEnumerable<IBasePrice> GetPrices()
        {
            List<IBasePrice> prices = new List<IBasePrice>();
            // Requires a non-null `Item`. With null, reading `Price` throws.
            prices.Add(Item.Price);
            return prices;
        }
    }
}
