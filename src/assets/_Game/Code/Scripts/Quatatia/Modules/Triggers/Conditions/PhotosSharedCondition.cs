/*
 * A task condition over the "photos_shared" statistic that PhotoSharedCommand increments. It shows
 * localized task text with the Target amount and the same camera icon as the context-menu button,
 * and has no additional icon or tooltip. Clicking the task publishes PhotoModeMessage, which
 * starts photo mode directly.
 */
namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
	using System;
	using System.ComponentModel;
	using JetBrains.Annotations;
	using GalsaNia.Quatatia.Modules.PhotoShare;
	using GalsaNia.Quatatia.Services;
	using UnityEngine;

    [UsedImplicitly]
	[Serializable]
	[Description("Fulfilled when photo share feature was used X times.")]
	public class PhotosSharedCondition : StatisticChangedCondition
	{
		protected override string StatisticField
		{
			get
			{
				// Must match the key incremented in PhotoSharedCommand.
				return "photos_shared";
			}
		}

		public override string GetTaskText()
		{
			// Adding string.Empty turns Target into the string passed as the "amount" parameter.
			return Loca.Get("task_photos_shared_text", "amount", Target + string.Empty);
		}

		public override Sprite GetIcon()
		{
            return GalsaNia.Quatatia.Helper.IconUtils.GetIcon ("icon_take_screenshot");
		}

		public override Sprite GetAdditionalIcon ()
		{
			return null;
		}

		public override string GetAdditionalIconText ()
		{
			return null;
		}

		public override string GetTooltip()
		{
			return string.Empty;
		}

		public override void OnClick()
		{
			_bus.Publish(new PhotoModeMessage(this));
		}
	}
}
