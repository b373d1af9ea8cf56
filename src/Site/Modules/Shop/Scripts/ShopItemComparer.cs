using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Shop;


namespace GalsaNia.Quatatia.Modules.Shop {

	/// <summary>
	/// Order: new items first, then items at or below the user's level, then items still buyable.
	/// Ties go by MinLevel ascending.
	/// </summary>
	public class ShopItemComparer : IComparer<IShopItem>
	{
		private IProductManager _productManager;
		private int _userLevel;

		public ShopItemComparer(IProductManager productManager, int userLevel)
		{
			_productManager = productManager;
			_userLevel = userLevel;
		}

		public int Compare(IShopItem a, IShopItem b)
		{
			// New items are always sorted first
			if (a.IsNew)

			{
				// If both items are new, sort them by minlevel
				if (b.IsNew)
				{
					return this.CompareMinLevel(a, b);
				}

				// A is new and B is not, so sort A for top
				return -1;
			}

			// If only B is new, sort B for top
			if (b.IsNew)
			{
				return 1;
			}

			// Now sort by MinLevel
			if (a.MinLevel <= _userLevel)
			{
				if (b.MinLevel <= _userLevel)
				{
					// If any of them is a member of the product class, get the users buy count
					var buyCountA = 0;
					var buyCountB = 0;

					// Only products have a warehouse buy count. Other items count as never bought.
					if (a is ProductShopInfo)
					{
						buyCountA = _productManager.GetWarehouse().GetBuyCount((string)a.Id);
					}

					if (b is ProductShopInfo)
					{
						buyCountB = _productManager.GetWarehouse().GetBuyCount((string)b.Id);
					}

					// Is A still able to be bought
					if (buyCountA < a.GetCurrentBuyLimit(_userLevel))
					{
						// Then B must be sorted down
						if (buyCountB < b.GetCurrentBuyLimit(_userLevel))
						{
							return this.CompareMinLevel(a, b);
						}

						return -1;
					}

					if (buyCountB < b.GetCurrentBuyLimit(_userLevel))
					{
						return 1;
					}

					return this.CompareMinLevel(a, b);
				}

				return -1;
			}

			// When neither item is reachable at the user's level, the lower MinLevel comes first.
			if (b.MinLevel <= _userLevel)
			{
				return 1;
			}

			return this.CompareMinLevel(a, b);
		}

		/// <summary>
		/// Ascending by MinLevel. Equal levels return 0.
		/// </summary>
		private int CompareMinLevel(IShopItem a, IShopItem b)
		{
			if (a.MinLevel > b.MinLevel)
			{
				return 1;
			}

			if (a.MinLevel < b.MinLevel)
			{
				return -1;
			}

			return 0;
		}
	}
}
