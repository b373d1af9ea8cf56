/*
 * List item for one color variant. Setting Equipment redraws it: null hides it and an owned item
 * shows a check. An unowned item shows its price, or a level lock while the player is below the
 * shop's MinLevel. Clicking passes the variant to AvatarWindow.ColorSelected by name.
 */
namespace GalsaNia.Quatatia.Modules.Avatar.Scripts
{
	using GalsaNia.Scripts.UI;
	using GalsaNia.Quatatia.Modules.Items.Products;
	using GalsaNia.Quatatia.Modules.Items.Products.Shop;
	using GalsaNia.Quatatia.Modules.Notifications.Scripts;
	using GalsaNia.Quatatia.ValueObjects.ExtensionData;
	using GalsaNia.Quatatia.User.Level;
	using UnityEngine;
	using UnityEngine.UI;

	public class EquipmentViewModel : ViewModelBehavior
	{
		public Image Check;
		public Image Icon;
		public PriceDisplayConfig Price;
		public LevelLockComponent LevelLock;

		private IProductManager _products;
		private IEquipmentTemplate _equipment;
		private IUserLevelProvider _levelProvider;

		public IEquipmentTemplate Equipment
		{
			get { return _equipment; }
			// registerServices must run before the first assignment, since Refresh uses the
			// product manager and the level provider.
			set { _equipment = value; Refresh(); }
		}

		protected override void registerServices()
		{
			base.registerServices();
			_products = _serviceLocator.GetService<IProductManager>();
			_levelProvider = _serviceLocator.GetService<IUserLevelProvider>();
		}

		public void OnClick()
		{
			SendMessageUpwards("ColorSelected", Equipment);
		}

		private void Refresh()
		{
			if(Equipment == null)
			{
				gameObject.SetActive(false);
				return;
			}

			gameObject.SetActive(true);

			Icon.color = Equipment.Color;
			var count = _products.GetWarehouse().GetProductCount(Equipment.ProductTemplate.Id);
			// Ownership uses the warehouse count, the same test as HasEquipmentUnlocked.
			if(count == 0)
			{
				Check.gameObject.SetActive(false);

				var shopInfo = Equipment.ProductTemplate.GetExtensionData<ProductShopInfo>();

				// For example, at level 3 with MinLevel 5 the price is hidden and the lock shows
				// 5; at level 5 the price shows instead.
				if (_levelProvider.Level.Level < shopInfo.MinLevel)
				{
					Price.Price = null;
					LevelLock.gameObject.SetActive(true);
					LevelLock.Refresh(shopInfo.MinLevel, LevelLockState.Locked);
				}
				else
				{
					Price.Price = shopInfo.Price;
					LevelLock.gameObject.SetActive(false);
				}
			}
			else
			{
				Price.Price = null;
				Check.gameObject.SetActive(true);
				LevelLock.gameObject.SetActive(false);
			}
		}
	}
}
