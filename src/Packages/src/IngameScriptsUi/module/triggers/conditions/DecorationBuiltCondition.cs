/*
 * A task condition for building decorations, optionally limited to one sub type. The sub type's
 * enum name, lowercased, goes into the task text key, the icon key and the field name; a sub type
 * named X gives the field "decoration_x", and no sub type gives "decoration". On click it opens
 * the warehouse if a matching stored product exists, and otherwise opens the shop on the
 * decoration category plus the sub type's category.
 */
using System.ComponentModel;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Decoration;
using GalsaNia.Quatatia.Modules.Decoration.ActionSpots;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Warehouse.Scripts;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Modules.Shop.Scripts;
using GalsaNia.Quatatia.Modules.Triggers.Conditions;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User.Level;
using Newtonsoft.Json;
using System;
using UnityEngine;
using Construction = GalsaNia.Quatatia.Modules.Construction;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions {

	[Serializable]
	[Description("Can be used to check whether a decoration (of a specific category) get placed (e.g. 'Build X decorations/flowers'). " +
		"Only counts when the player gets xp for the built item.")]
	public class DecorationBuiltCondition : BaseBuiltCondition {
		[NonSerialized]
		private Construction.IConstructionPlan _plan;

		public DecorationBuiltCondition() { }

		/// <summary>
		/// Null means any sub type counts. It is read and written under the JSON name "sub_type".
		/// </summary>
		[Description("Optional: The sub type of the decoration")]
		[JsonProperty("sub_type")]
		public DecorationSubType? SubType { get; set; }

		#region implemented abstract members of BaseTaskEntryCondition
		public override string GetTaskText() {
			if (SubType != null)
				return Loca.Get("task_build_decoration_" + SubType.ToString().ToLower() + "_text");
			return Loca.Get("task_build_decoration_text");
		}

		public override UnityEngine.Sprite GetIcon() {
			if (SubType != null)
				return IconUtils.GetIcon("icon_category_" + SubType.ToString().ToLower());
			return IconUtils.GetIcon("icon_category_decoration");
		}

		public override string GetTooltip() {
			return string.Empty;
		}

		public override void OnClick() {
			// A template matches when no sub type is set or when its SubType equals the set one.
			IUserProduct productForPlan = GetWarehouseProduct<VODecorationTemplate> (Construction.ConstructionCategory.Decoration, template => {
                return SubType == null || SubType.Value == template.SubType;
            });
			// The warehouse is opened on the found product's id with the advisor shown. The shop
			// branch below also shows the balance.
			if (productForPlan != null) {
				// Got an item we open the warehouse so player can seat it right away
				WarehouseWindowAction action = new WarehouseWindowAction(productForPlan.ProductId);
                _bus.Publish(new Navigate(this, typeof(WarehouseWindow), NavigateAction.Show, WindowMode.ShowAdvisor, action));
			} else {
				// We don't have any so we open the shop
				List<ShopCategory> shopCategories = new List<ShopCategory>();
				// The decoration category always comes first in the list. The sub type's own shop
				// category is added only when a sub type is set.
				shopCategories.Add(ShopCategory.Decoration);
				if (SubType != null) {
					shopCategories.Add(ShopCategoryUtil.GetCategory(SubType.Value));
				}

				ShopWindowAction shopAction = new ShopWindowAction(shopCategories, null);
                _bus.Publish(new Navigate(this, typeof(ShopWindow), NavigateAction.Show, WindowMode.ShowBalance | WindowMode.ShowAdvisor, shopAction));
			}
		}

		public override UnityEngine.Sprite GetAdditionalIcon() {
			return null;
		}

		public override string GetAdditionalIconText() {
			return null;
		}
		#endregion

		/// <summary>
		/// Uses the same lowercased sub-type suffix as the task text and icon keys, so a condition
		/// with a sub type tracks a field separate from the plain "decoration" field.
		/// </summary>
		protected override string GetFieldName() {
			if (SubType != null)
				return "decoration_" + SubType.ToString().ToLower();
			return "decoration";
		}
	}
}
