/*
 * Is the base for shop views that show a name, description, icon and a list of prices. Subclasses
 * supply the prices through GetPrices, and Refresh pushes them into a list provider that writes
 * each price into its display config.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Shop.Scripts
{
	public abstract class ShopBaseViewModel : ViewModelBehavior
	{
		public Text Name;
		public Text Description;
		public Image Icon;
		public ListConfig PriceListConfig;

		protected ListProvider<IBasePrice, PriceDisplayConfig> _priceListProvider;

		protected abstract System.Collections.Generic.IEnumerable<IBasePrice> GetPrices();

		protected virtual void Refresh()
		{
			// The provider is created on the first Refresh and reused afterwards, so
			// PriceListConfig must be set before then.
			_priceListProvider = _priceListProvider ?? new ListProvider<IBasePrice, PriceDisplayConfig>(PriceListConfig) {UpdateDelegate = UpdatePrice};
			_priceListProvider.UpdateData(GetPrices());
		}

		private void UpdatePrice(PriceDisplayConfig vm, IBasePrice data)
		{
			vm.Price = data;
		}
	}
}
