/*
 * Task condition that counts distinct ground templates in the park, using
 * BaseVarietyInParkCondition limited to entities of GameEntityTypeZoo.GROUNDS. Every ground
 * template qualifies. The task text inserts the target amount, and a click opens the shop on the
 * Path category.
 */
using System;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Grounds;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Modules.Shop.Scripts;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Services;
using System.ComponentModel;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
	[Serializable]
	[Description("Can be used to check whether an amount of DIFFERENT grounds are currently in the park (e.g. 'Have 5 different grounds').")]
	public class GroundVarietyInParkCondition : BaseVarietyInParkCondition<VOGroundTemplate>
	{
		protected override GameEntityType FittingEntityType
		{
			get { return GameEntityTypeZoo.GROUNDS; }
		}

		protected override bool CheckTemplateMatch(VOGroundTemplate template)
		{
			return true;
		}

		public override Sprite GetIcon()
		{
			// The enum value turns into its name, giving "icon_category_Path".
			return IconUtils.GetIcon("icon_category_" + ShopCategory.Path);
		}

		public override Sprite GetAdditionalIcon()
		{
			return null;
		}

		public override string GetAdditionalIconText()
		{
			return null;
		}

		public override string GetTaskText()
		{
			// Appending string.Empty turns Target into text for the "amount" placeholder; a Target
			// of 5 becomes "5".
			return Loca.Get("task_ground_variety_in_park_text", "amount", Target + string.Empty);
		}

		public override string GetTooltip()
		{
			return string.Empty;
		}

		public override void OnClick()
		{
			var action = new ShopWindowAction(new System.Collections.Generic.List<ShopCategory>() { ShopCategory.Path });
			_bus.Publish(new Navigate(this, typeof(ShopWindow), NavigateAction.Show,
				WindowMode.ShowBalance | WindowMode.ShowAdvisor, action));
		}
	}
}
