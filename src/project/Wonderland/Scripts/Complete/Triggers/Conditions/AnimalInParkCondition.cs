/*
 * A trigger condition that checks placed park entities for an animal, matched by id, by level, or
 * by both. CheckEntityMatch decides for each entity. The plan looked up from AnimalId, and then
 * cached, supplies the text, icon and shop search. With Level 0 the task is about one specific
 * animal; with a positive level it is about any animal at that level, and a ribbon badge shows the
 * level.
 */
using System;
using System.ComponentModel;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Modules.Shop.Scripts;
using GalsaNia.Quatatia.Services;
using GalsaNia.WonderlandEditor;
using Newtonsoft.Json;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
	[Serializable]
	[Description("Can be used to check whether a specific animal is currently placed in the park (e.g. 'Have the following animal X in your zoo')")]
	public class AnimalInParkCondition : BaseInParkCondition
	{
		[JsonProperty("object_id")]
		[Description("If level == 0, Cannot be empty!")]
        [ExcelField("Tiere", "identifier", false)]
        [TypeConverter(typeof(ExcelFieldConverter))]
		public string AnimalId { get; set; }

		[JsonProperty("level")]
		[Description("If level == 0, all animals are counted")]
		public int Level { get; set; }

	    [NonSerialized]
		private IConstructionPlan _plan;

		/// <summary>
		/// Returns null when AnimalId is null; a plan that is found is cached in _plan.
		/// </summary>
		private IConstructionPlan GetPlan()
		{
			return _plan ?? (_plan = AnimalId == null ? null : ServiceLocator.Instance.GetService<IConstructionManager>().GetPlanForObject(AnimalId));
		}

		protected override bool CheckEntityMatch(GameEntity entity)
		{
			var animal = entity.GetModule<AnimalDataProvider>();
			if (animal == null)
			{
				return false;
			}
			// With Level 0, the id must match. With a nonzero Level, the second clause matches any
			// animal at that level whatever its id; e.g. Level 3 accepts a level-3 animal of
			// another kind.
			return (animal.Template.Id == AnimalId && (Level == 0 || animal.Data.Level == Level)) || ((Level != 0 && animal.Data.Level == Level));
		}

		public override string GetTaskText()
		{
		    if (Level == 0)
		    {
		        // Level 0 shows the animal's name, so it needs a plan from AnimalId.
		        return Loca.Get("task_animal_in_park_text", "animal", GetPlan().ProductTemplate.Translation);
		    }
		    return Loca.Get("task_animal_of_level_in_park_text", "level", Level.ToString());
		}

		public override Sprite GetIcon()
		{
		    // Falls back to a generic icon when there is no plan.
		    return GetPlan() == null ? IconUtils.GetIcon("icon_achievement_rarity_expert") : ProductUtils.GetProductImageSprite(GetPlan().ProductTemplate);
		}

		public override string GetTooltip()
		{
			return string.Empty;
		}

		public override void OnClick()
		{
		    // Searches the shop for the configured animal when a plan exists; otherwise opens the
		    // animal category.
		    var shopWindowAction = GetPlan() != null ? new ShopWindowAction(null, null){SearchId = GetPlan().ProductTemplate.Id} : new ShopWindowAction(new[] { ShopCategory.Animal });
            _bus.Publish(new Navigate(this, typeof(ShopWindow), NavigateAction.Show, WindowMode.ShowBalance | WindowMode.ShowAdvisor, shopWindowAction, true, true));
		}

        public override Sprite GetAdditionalIcon()
		{
		    // The ribbon and its level text appear only for level-based tasks.
		    if (Level > 0)
		    {
		        return IconUtils.GetIcon("icon_ribbon");
		    }
		    return null;
		}

		public override string GetAdditionalIconText()
		{
            if (Level > 0)
            {
                return Level.ToString();
            }
		    return null;
		}
	}
}
