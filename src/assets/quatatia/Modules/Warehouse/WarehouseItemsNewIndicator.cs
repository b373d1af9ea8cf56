/*
 * Shows a badge with the number of warehouse products marked new and hides it when there are none.
 * The count is taken on Init, on each NewWarehouseItemsMessage and after AllInitializedMessage.
 */
using GalsaNia.Core.Application;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Warehouse;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;

namespace GalsaNia.Quatatia.Modules.Warehouse
{
	public class WarehouseItemsNewIndicator : ViewModelBehavior
	{
		public Transform Indicator;
		public Text NewText;

		private IWarehouseManager _warehouseManager;

		#region Service registration
		protected override void registerServices()
		{
			base.registerServices();
			_warehouseManager = _serviceLocator.GetService<IProductManager>().GetWarehouse();
		}
		#endregion

		protected override void Init()
		{
			base.Init();
			AddSubscribtionForCleanup(_bus.Subscribe<NewWarehouseItemsMessage>(OnNewWarehouseItem));
			AddSubscribtionForCleanup(_bus.Subscribe<AllInitializedMessage>(OnGameInit));
			Refresh();
		}

		private void OnGameInit(AllInitializedMessage msg)
		{
			Refresh();
		}

		private void OnNewWarehouseItem(NewWarehouseItemsMessage msg)
		{
			Refresh();
		}

		public void Refresh()
		{
			// Fetched again on each call instead of reusing the value from registerServices; a
			// null warehouse makes the refresh return early.
			_warehouseManager = _serviceLocator.GetService<IProductManager>().GetWarehouse();
			// While the object is inactive nothing is counted; the badge keeps its old state until
			// the next message or Refresh call.
			if (!gameObject.activeInHierarchy || _warehouseManager == null )
			{
				return;
			}

			int numberOfNewItemsInWarehouse = 0;
			foreach (var item in _warehouseManager.GetProducts())
			{
				if (!item.IsNew)
				{
					continue;
				}
				numberOfNewItemsInWarehouse++;
			}

			if (numberOfNewItemsInWarehouse > 0)
			{
				Indicator.gameObject.SetActive(true);
				// For example, three new products show as "3".
				NewText.text = numberOfNewItemsInWarehouse + "";
			}
			else
			{
				Indicator.gameObject.SetActive(false);
			}
		}


	}
}
