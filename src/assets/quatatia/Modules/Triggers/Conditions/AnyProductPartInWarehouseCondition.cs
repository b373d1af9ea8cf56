/*
 * Task condition that reports progress 1 while the warehouse holds at least one product with a
 * positive count and a ConvertibleProductExtension, and 0 otherwise. Progress is recalculated on
 * every ProductsChangedMessage. Its text and tooltip are empty, its icons are null and a click
 * does nothing.
 */
using System;
using System.ComponentModel;
using System.Linq;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Convertibles;
using GalsaNia.Quatatia.Modules.Items.Warehouse;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
	[Serializable]
	[Description("Checks if the user has any part in the warehouse")]
	public class AnyProductPartInWarehouseCondition : VOTaskCondition
	{
		private IWarehouseManager _warehouseManager;

		protected override int CalcProgress()
		{
			// The positive-count check excludes product entries that are kept with a zero count.
			var part = _warehouseManager.GetProducts().FirstOrDefault(e => e.Count > 0 && e.ProductTemplate.HasExtensionData<ConvertibleProductExtension>());
			return part == null ? 0 : 1;
		}

		public override string GetTaskText()
		{
			return string.Empty;
		}

		protected override void Init()
		{
			// The warehouse is looked up through the global ServiceLocator.Instance, and the
			// subscription goes through Subscribe.
			_warehouseManager = ServiceLocator.Instance.GetService<IProductManager>().GetWarehouse();
			Subscribe(_bus.Subscribe<ProductsChangedMessage>(OnProductsChanged));
		}

		private void OnProductsChanged(ProductsChangedMessage msg)
		{
			RefreshProgress();
		}

		public override Sprite GetIcon()
		{
			return null;
		}

		public override string GetTooltip()
		{
			return string.Empty;
		}

		public override void OnClick()
		{
			
		}

		public override Sprite GetAdditionalIcon()
		{
			return null;
		}

		public override string GetAdditionalIconText()
		{
			return null;
		}
	}
}
