/*
 * Task condition for building grounds. Counting is left to BaseBuiltCondition under the field name
 * "ground"; this class supplies the task text, the icon and the click action. A click opens the
 * warehouse at a stored ground if one exists, and otherwise opens the shop on the Path category.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Grounds;
using GalsaNia.Quatatia.Modules.Items.Warehouse.Scripts;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Modules.Shop.Scripts;
using GalsaNia.Quatatia.Services;
using System.ComponentModel;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
	[Description("Can be used to check whether a ground gets placed (e.g. 'Build X grounds'). Only counts when the player gets xp for the built item.")]
	[System.Serializable]
	public class GroundBuiltCondition : BaseBuiltCondition
	{
		public override string GetTaskText()
		{
			return Loca.Get("task_build_ground_text");
		}

		public override Sprite GetIcon()
		{
			return IconUtils.GetIcon("icon_category_ground");
		}

		public override Sprite GetAdditionalIcon()
		{
			return null;
		}

		public override string GetAdditionalIconText()
		{
			return null;
		}

		public override string GetTooltip()
		{
			return string.Empty;
		}

		public override void OnClick()
		{
			// a ground might be in the warehouse
			// => open the item instead of the shop.
			var product = GetWarehouseProduct<VOGroundTemplate>(ConstructionCategory.Ground,
				template => true);

			if (product != null)
			{
				var action = new WarehouseWindowAction(product.ProductId);
				_bus.Publish(new Navigate(this, typeof(WarehouseWindow), NavigateAction.Show,
					WindowMode.None, action));
			}
			else
			{
				var action = new ShopWindowAction(new System.Collections.Generic.List<ShopCategory>() { ShopCategory.Path });
				// The combined flags open the shop with both the balance and the advisor shown.
				_bus.Publish(new Navigate(this, typeof(ShopWindow), NavigateAction.Show,
					WindowMode.ShowBalance | WindowMode.ShowAdvisor, action));
			}
		}

		protected override string GetFieldName()
		{
			return "ground";
		}
	}
}
