/*
 * Trigger condition configured from JSON that narrows its base variety check to animal entities
 * and, when Category is set, to templates of that enclosure type. It also supplies the icon,
 * localized task text and shop shortcut shown for the task, each choosing its output by whether
 * Category is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Modules.Shop.Scripts;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using Newtonsoft.Json;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
	[Serializable]
	[Description("Can be used to check whether an amount of DIFFERENT animals (optional: " +
		"of a specific category) are currently in the park " +
		"(e.g. 'Have 5 different (forest) animals').")]
	public class AnimalVarietyInParkCondition : BaseVarietyInParkCondition<VOAnimalTemplate>
	{
		[JsonProperty("category"), Description("Optional: The enclosure category of the animal")]
		public EnclosureType? Category {
			get;
			set;
		}

		protected override GameEntityType FittingEntityType {
			get {
				return GameEntityTypeZoo.ANIMALS;
			}
		}

		/// <summary>
		/// A null Category accepts every template; otherwise the template's AllowedEnclosureType
		/// must equal it exactly.
		/// </summary>
		protected override bool CheckTemplateMatch (VOAnimalTemplate template)
		{
			if (Category != null) {
				if (template.AllowedEnclosureType != Category.Value)
					return false;
			}
			return true;
		}

		public override Sprite GetIcon ()
		{
			if (Category != null) {
				// The key uses the lowercased enum name, so a Category named Forest looks up
				// "icon_category_forest".
				return IconUtils.GetIcon ("icon_category_" + Category.ToString ().ToLower ());
			} else {
				return IconUtils.GetIcon ("icon_achievement_rarity_expert");
			}
		}

		public override string GetTaskText ()
		{
			if (Category != null) {
				// Target becomes text by concatenation and fills the "amount" placeholder of the
				// category-specific key.
				return Loca.Get ("task_animal_variety_" + Category.Value.ToString ().ToLower () + "_in_park_text", "amount", Target + string.Empty);
			} else {
				return Loca.Get ("task_animal_variety_in_park_text", "amount", Target + string.Empty);
			}
		}

		public override string GetTooltip ()
		{
			return string.Empty;
		}

		public override void OnClick ()
		{
			// The shop always opens on the Animal category, and the mapped enclosure category is
			// added when one is set.
			var categories = new List<ShopCategory> ();
			categories.Add (ShopCategory.Animal);
			if (Category != null) {
				categories.Add (ShopCategoryUtil.GetCategory (Category.Value));
			}
			var action = new ShopWindowAction (categories);
			_bus.Publish (new Navigate (this, typeof(ShopWindow), NavigateAction.Show,
				WindowMode.ShowBalance | WindowMode.ShowAdvisor, action));
		}

		public override Sprite GetAdditionalIcon ()
		{
			return null;
		}

		public override string GetAdditionalIconText ()
		{
			return null;
		}
	}
}
