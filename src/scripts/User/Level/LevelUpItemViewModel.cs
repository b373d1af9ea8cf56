/*
 * Shop tile for an item tied to a user level. SetData stores the item and the level, then redraws.
 * Refresh hides the tile when there is no item. Otherwise it shows the item's icon, a "+n" badge
 * for how much the buy limit grew at this level, and a new marker at the item's minimum level.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Modules.Shop.Scripts;
using GalsaNia.Quatatia.Payment;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.User.Level
{
	public class LevelUpItemViewModel : ShopBaseViewModel
	{
		public Text Limit;
		public RectTransform LimitBase;
		public Image NewIcon;

		public IShopItem Item { get; private set; }

		private int _userLevel;

		public void SetData(IShopItem item, int userLevel)
		{
			Item = item;
			_userLevel = userLevel;
			Refresh();
		}

		protected override IEnumerable<IBasePrice> GetPrices()
		{
			if (Item != null)
			{
				return new List<IBasePrice>{Item.Price};
			}
			else
			{
				return new IBasePrice[]{};
			}
		}

		protected override void Refresh()
		{
			// The price list is hidden in every state of this view.
			PriceListConfig.gameObject.SetActive(false);
			if (Item == null)
			{
				gameObject.SetActive(false);
				return;
			}
			gameObject.SetActive(true);

			if (Icon != null)
			{
				Icon.sprite = Item.Icon;
			}

			if (Limit != null)
			{
				// The limit gained at this level. For example, a limit of 5 at level 10 and 3 at
				// level 9 gives +2.
				int limit = Item.GetCurrentBuyLimit(_userLevel) - Item.GetCurrentBuyLimit(_userLevel - 1);
				// At the item's minimum level the new marker is shown instead of the limit
				// increase.
				if (limit > 0 && _userLevel != Item.MinLevel)
				{
					Limit.gameObject.SetActive(true);

					if (LimitBase != null)
					{
						LimitBase.gameObject.SetActive(true);
					}

					Limit.text = "+" + limit;
				}
				else
				{
					Limit.gameObject.SetActive(false);

					if (LimitBase != null)
					{
						LimitBase.gameObject.SetActive(false);
					}
				}
			}


			if (NewIcon != null)
			{
				NewIcon.gameObject.SetActive(_userLevel == Item.MinLevel);
			}
		}
	}
}
