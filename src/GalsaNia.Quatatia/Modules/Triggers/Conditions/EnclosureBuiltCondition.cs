/*
 * Task condition counting placed enclosures, optionally limited to one enclosure type. The task
 * text, icon and GetFieldName result are built from the lower-cased type name, so a localisation
 * key and an icon must exist for each type used. Clicking opens the warehouse on a stored
 * enclosure that fits, or otherwise the shop filtered to enclosures and, when a type is set, to
 * that type's category.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using UnityEngine;
using GalsaNia.Quatatia;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Animals;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Warehouse.Scripts;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Modules.Shop.Scripts;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Services;
using Newtonsoft.Json;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
    [Serializable]
    [Description("Can be used to check whether an enclosures (of a specific category) get placed (e.g. 'Build X enclosures/forest'). Only counts when the player gets xp for the built item.")]
	public class EnclosureBuiltCondition : BaseBuiltCondition
	{
		[NonSerialized] IConstructionPlan _plan;

		[Description("Optional: The sub type of the enclosure")]
		[JsonProperty("sub_type")]
		public EnclosureType? SubType { get;set; }

		public override string GetTaskText()
		{
			// Example: a type X gives the key task_build_enclosure_x_text; without a type the
			// generic key is used, and both receive Target as the amount.
			return SubType != null ? Loca.Get("task_build_enclosure_" + SubType.ToString().ToLower() + "_text", "amount", Target.ToString()) : Loca.Get("task_build_enclosure_text", "amount", Target.ToString());
		}

		public override Sprite GetIcon()
		{
			// Without a type a generic grass icon is used instead of a type-specific one.
			return SubType != null ? GalsaNia.Quatatia.Helper.IconUtils.GetIcon("icon_achievement_" + SubType.ToString().ToLower() + "_expert") : GalsaNia.Quatatia.Helper.IconUtils.GetIcon("icon_achievement_grass");
		}

		public override string GetTooltip()
		{
			return String.Empty;
		}

		public override void OnClick()
		{
			var product = GetWarehouseProduct<VOEnclosureTemplate>(ConstructionCategory.Enclosure, (template) =>
			{
				// A null SubType accepts any enclosure template; otherwise only templates whose
				// Type equals it.
				return SubType == null || SubType.Value == template.Type;
			});

			if (product != null)
			{
				var action = new WarehouseWindowAction(product.ProductId);

				_bus.Publish(new Navigate(this, typeof(WarehouseWindow), NavigateAction.Show, WindowMode.None, action));
			}
			else
			{
				var categories = new List<ShopCategory>() { ShopCategory.Enclosure };
				if (SubType != null)
				{
					// The shop opens with the general enclosure category plus the category mapped
					// from the type.
					categories.Add(ShopCategoryUtil.GetCategory(SubType.Value));
				}
				var action = new ShopWindowAction(categories);
				_bus.Publish(new Navigate(this, typeof(ShopWindow), NavigateAction.Show, WindowMode.ShowBalance | WindowMode.ShowAdvisor, action));
			}
		}

		protected override string GetFieldName()
		{
			// Example: without a type the field name is enclosure; with a type X it is
			// enclosure_type_x.
			return SubType != null ? "enclosure_type_" + SubType.ToString().ToLower() : "enclosure";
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
