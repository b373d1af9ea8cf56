/*
 * Trigger condition configured from JSON that accepts an entity only if it carries an
 * AnimalDataProvider and passes the optional Category and Rarity filters. Rarity is read from the
 * product template of the construction plan for the animal's template id, so Init must have
 * fetched the IConstructionManager first. The remaining members supply the icon, localized task
 * text and shop shortcut for the task.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Modules.Shop.Scripts;
using Newtonsoft.Json;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
	[Serializable]
	[Description("Can be used to check whether an amount of animals (optional: " +
	             "of a specific category and rarity) are currently in the park " +
	             "(e.g. 'Have 5 (legendary forest) animals').")]
	public class AnimalsInParkCondition : BaseInParkCondition
	{
		[JsonProperty("category"), Description("Optional: The enclosure category of the animal")]
		public EnclosureType? Category { get; set; }

		[JsonProperty("rarity"), Description("Optional: The rarity value of the animal product")]
		public ProductRarity? Rarity { get; set; }

		[JsonProperty("rarity_operator"), Description("Optional: Rarity is compared to this operator (eg. <= legendary")]
		public EnumOperator? RarityOperator { get; set; }

		/// <summary>
		/// NonSerialized keeps the service reference out of serialization; Init fills it.
		/// </summary>
		[NonSerialized] private IConstructionManager _constructionManager;

		protected override void Init ()
		{
			base.Init ();
			_constructionManager = ServiceLocator.Instance.GetService<IConstructionManager> ();
		}

		protected override bool CheckEntityMatch (GameEntity entity)
		{
			var animalData = entity.GetModule<AnimalDataProvider> ();
			if (animalData == null) {
				return false;
			}

			if (Category != null) {
				if (animalData.Template.AllowedEnclosureType != Category.Value)
					return false;
			}
				
			if (Rarity != null) {
				// Only looked up when Rarity is set.
				var template = _constructionManager.GetPlanForObject(animalData.Template.Id).ProductTemplate;
				// RarityOperator chooses the comparison: equals needs an exact match,
				// equalsOrGreater needs the animal's rarity at or above Rarity, equalsOrLess needs
				// it at or below, and any other operator value passes. Example: with Rarity set to
				// the second enum value and equalsOrGreater, an animal whose rarity is the first
				// value is rejected. The comparisons use the enum's underlying values.
				if (RarityOperator != null) {
					if (RarityOperator == EnumOperator.equals && Rarity != template.Rarity) {
						return false;
					} else {
						if (RarityOperator == EnumOperator.equalsOrGreater && Rarity != null &&template.Rarity < Rarity) {
							return false;
						} else {
							if (RarityOperator == EnumOperator.equalsOrLess && Rarity != null && template.Rarity > Rarity) {
								return false;
							}
						}
					}
				} else {
					// Without an operator the rarity must match exactly.
					if (Rarity != template.Rarity) {
						return false;
					}
				}
			}

			return true;
		}
			
		public override Sprite GetIcon ()
		{
			// Rarity takes precedence over Category for the icon, while GetTaskText checks
			// Category first.
			if (Rarity != null) {
				return IconUtils.GetIcon ("icon_achievement_rarity_expert");
			} 
			if (Category != null) {
				return IconUtils.GetIcon ("icon_category_" + Category.ToString ().ToLower ());
			} else {
				return IconUtils.GetIcon ("icon_achievement_herd_expert");
			}
		}

		public override string GetTaskText ()
		{
			if (Category != null) {
				return Loca.Get ("task_animals_" + Category.Value.ToString ().ToLower () + "_in_park_text", "amount", Target + string.Empty);
			} else {
				if (Rarity != null) {
					// The rarity name comes from its own localization key, built from the enum
					// name as written and not lowercased.
					return Loca.Get ("task_animals_rarity_in_park_text", "amount", Target + string.Empty, "rarity", Loca.Get("product_rarity_"+Rarity));
				} else {
					return Loca.Get ("task_animals_in_park_text", "amount", Target + string.Empty);
				}
			}
		}

		public override string GetTooltip ()
		{
			return string.Empty;
		}

		public override void OnClick ()
		{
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
