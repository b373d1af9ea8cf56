/*
 * A condition on the number of different decorations in the park, optionally of one sub type. The
 * entity type narrows candidates to decorations, and CheckTemplateMatch filters templates by sub
 * type. The task text passes Target as "amount", and clicking opens the shop on the decoration
 * category plus the sub type's category.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Items.Warehouse.Scripts;
using GalsaNia.Quatatia.Modules.Decoration;
using GalsaNia.Quatatia.Modules.Decoration.ActionSpots;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Modules.Shop.Scripts;
using GalsaNia.Quatatia.Modules.Triggers.Conditions;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User.Level;
using GalsaNia.Quatatia.Park;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using UnityEngine;
using GalsaNia.Quatatia.Input.Scripts;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions {

	[Serializable]
	[Description("Can be used to check whether an amount of DIFFERENT decorations (optional: of a specific category) are " +
				"currently in the park (e.g. 'Have 5 different (flowers) decorations').")]
	public class DecorationVarietyInParkCondition : BaseVarietyInParkCondition<VODecorationTemplate> {
		public DecorationVarietyInParkCondition() { }

		#region implemented abstract members of PlanBasedCondition
		protected override GameEntityType FittingEntityType {
			get {
				return GameEntityTypeZoo.DECORATIONS;
			}
		}

		[Description("Optional: The sub type of the decoration")]
		[JsonProperty("sub_type")]
		public DecorationSubType? SubType { get; set; }

		/// <summary>
		/// Example: with SubType null, every template passes. With a sub type set, a template
		/// passes only when its SubType is equal to it.
		/// </summary>
		protected override bool CheckTemplateMatch(VODecorationTemplate template) {
			if (SubType != null) {
				if (template.SubType != SubType.Value) return false;
			}
			return true;
		}
		#endregion

		#region implemented abstract members of BaseTaskEntryCondition
		public override UnityEngine.Sprite GetIcon() {
			if (SubType != null)
				return IconUtils.GetIcon("icon_category_" + SubType.ToString().ToLower());
			return IconUtils.GetIcon("icon_achievement_decoration_expert");
		}

		public override string GetTaskText() {
			// The key is built from the lowercased sub-type name. Target is turned into a string
			// by concatenation with string.Empty for the "amount" placeholder.
			if (SubType != null)
				return Loca.Get("task_decoration_variety_" + SubType.Value.ToString().ToLower() + "_in_park_text", new string[]{ "amount", string.Empty + Target } );
			return Loca.Get("task_decoration_variety_in_park_text", new string[]{ "amount", string.Empty + Target } );
		}

		public override string GetTooltip() {
			return string.Empty;
		}

		public override void OnClick() {
			List<ShopCategory> shopCategories = new List<ShopCategory>();
			shopCategories.Add(ShopCategory.Decoration);
			if (SubType != null) {
				shopCategories.Add(ShopCategoryUtil.GetCategory(SubType.Value));
			}

			ShopWindowAction action = new ShopWindowAction(shopCategories, null);
            // Unlike DecorationBuiltCondition, this Navigate call passes three extra true
            // arguments after the action.
            _bus.Publish(new Navigate(this, typeof(ShopWindow), NavigateAction.Show, WindowMode.ShowBalance | WindowMode.ShowAdvisor, action,true,true,true));
		}

		public override UnityEngine.Sprite GetAdditionalIcon() {
			return null;
		}

		public override string GetAdditionalIconText() {
			return null;
		}
		#endregion
	}
}
