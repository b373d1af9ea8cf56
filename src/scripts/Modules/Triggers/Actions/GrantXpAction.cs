/*
 * Serializable trigger action that grants a fixed XP amount read from the JSON field "amount".
 * Execute hands that amount straight to the user level provider. The other members supply UI
 * pieces: a tooltip, amount texts, the level icon, a sort key and a collect effect that flies the
 * icon to the level bar's XP drop location.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using JetBrains.Annotations;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Shop.ToolTip;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.ToolTips;
using GalsaNia.Quatatia.Modules.Triggers.Actions.Generation;
using GalsaNia.Quatatia.Modules.Triggers.Actions.ToolTip;
using GalsaNia.Quatatia.Payment.Premium;
using GalsaNia.Quatatia.Payment.Scripts;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User.Level;
using GalsaNia.Quatatia.User.Messages;
using GalsaNia.Quatatia.User.Scripts;
using Newtonsoft.Json;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Triggers.Actions
{
	[Serializable]
	[Description("This action grants xp.")]
	public class GrantXpAction : VOAction, IVisualizableAction, IXpAction
	{
		public GrantXpAction()
		{
		}

		[JsonProperty("amount")]
		public int Amount
		{
			get;
			set;
		}

		[DefaultValue(false)]
		[JsonProperty("featured")]
		[Description("Featured actions receive a special highlight in the UI.")]
		public FeaturedType Featured
		{
			get;
			set;
		}

		public override void Execute(Dictionary<GlobalActionParam, object> globalActionParams)
		{
			// globalActionParams is not read, so every execution grants exactly Amount, passed
			// with Vector3.zero and two false flags.
			ServiceLocator.Instance.GetService<IUserLevelProvider>().GrantXp(Amount, Vector3.zero, false, false);
		}

		[JsonIgnore]
		[Browsable(false)]
		public ActionSortValue SortValue
		{
			get
			{
				return ActionSortValue.Xp;
			}
		}

		public IToolTipConfig GetToolTipConfig(ActionToolTipTrigger trigger)
		{
			// Both texts come from localization keys, and the body replaces its "amount"
			// placeholder with Amount, so an Amount of 50 is inserted as "50".
			return new ToolTipConfig(Loca.Get("grant_xp_action_title"), Loca.Get("grant_xp_action_text", "amount", Amount.ToString()), trigger);
		}

		public string GetAmountText()
		{
			return Amount.ToString();
		}

		public string GetIconName()
		{
			return "icon_level";
		}

		public Sprite GetIcon()
		{
			return IconUtils.GetIcon("icon_level");
		}

		public Sprite GetSubIcon()
		{
			return null;
		}

		public string GetDescription()
		{
			return string.Empty;
		}

		public string GetAmountWithName()
		{
			// Amount + string.Empty turns the number into text, like ToString.
			return Loca.Get("xp_amount", "amount", Amount + string.Empty);
		}

		public bool PlayExecuteEffect(Vector3 startPos)
		{
            // The effect runs from startPos to the level bar's XP drop point, so LevelBar.Instance
            // must exist when this is called.
            MoveSpriteVisualEffect effect = new CollectEffect(IconUtils.GetIcon("icon_level"), startPos, LevelBar.Instance.XP_DROP_LOCATION, Amount, true, "XPSparcleEffect");
			ServiceLocator.Instance.GetService<IMessageBus>().Publish(new EffectMessage(this, effect));

			// There is no path that returns false; the effect message is always published first.
			return true;
		}

		public ProductRarity GetRarity()
		{
			return ProductRarity.common;
		}
	}
}
