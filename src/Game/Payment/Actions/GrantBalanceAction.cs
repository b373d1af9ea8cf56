/*
 * Defines a trigger action that credits a fixed amount of one currency, and supplies the icons,
 * tooltip texts, collect effect and rarity that are shown for it. Localization and icon keys are
 * built from the lowercased Currency name, so Currency.Premium yields "currency_premium" and
 * "icon_currency_premium". A second class holds a minimum and maximum amount and a currency, and
 * its ActionGenerator attribute names GrantBalanceAction as the action type it relates to.
 */
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Events;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.ToolTips;
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using GalsaNia.Quatatia.Modules.Triggers.Actions.Generation;
using GalsaNia.Quatatia.Modules.Triggers.Actions.ToolTip;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using GalsaNia.Quatatia.Helper;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Triggers.Actions
{
    [System.Serializable]
    [Description("This action grants money or premium.")]
    public class GrantBalanceAction : VOAction, IVisualizableAction, IBalanceAction
    {
        /// <summary>
        /// The amount of currency to be granted.
        /// </summary>
        [JsonProperty("amount")]
        public int Amount { get; set; }
        /// <summary>
        /// The currency to be granted.
        /// </summary>
        [JsonProperty("currency")]
        public Currency Currency { get; set; }

        [Description("Featured actions receive a special highlight in the UI.")]
        [DefaultValue(false)]
        [JsonProperty("featured")]
        public FeaturedType Featured { get; set; }

        public override void Execute(Dictionary<GlobalActionParam, object> globalActionParams)
        {
            // A new BalanceChange already holds Default and Premium entries of 0, and the next
            // line overwrites the entry for Currency. Granting 5 Premium gives Default 0 and
            // Premium 5, while any other currency adds a third entry.
            var balance = new BalanceChange();
            balance.UpdateBalanceChange(Currency, Amount);

            ServiceLocator.Instance.GetService<IBalanceProvider>().UpdateBalance(balance);
        }

        /// <summary>
        /// Browsable(false) hides the value from property grids and JsonIgnore keeps it out of
        /// serialized JSON; it is the same for every instance.
        /// </summary>
        [Browsable(false)]
        [JsonIgnore]
        public ActionSortValue SortValue
        {
            get
            {
                return ActionSortValue.Balance;
            }
        }

        public IToolTipConfig GetToolTipConfig(ActionToolTipTrigger trigger)
        {
            // The title key is "currency_" plus the lowercased currency name, and the body reuses
            // GetDescription.
            var title = Loca.Get("currency_" + Currency.ToString().ToLower());
            return new ToolTipConfig(title, GetDescription(), trigger);
        }

        public string GetAmountText()
        {
            return Amount.ToString();
        }

        public string GetIconName()
        {
            return "icon_currency_" + Currency.ToString().ToLower();
        }

        public Sprite GetIcon()
        {
            // Event currency has no fixed icon, so the icon comes from the first running event
            // whose template is an ICurrencyCollectionEvent; First throws
            // InvalidOperationException when no such event is active.
            if(Currency == Currency.Event)
            {
                var iEvent = ServiceLocator.Instance.GetService<IEventManager>().CurrentEvents.First(e => e.Template is ICurrencyCollectionEvent);
                var template = (ICurrencyCollectionEvent)iEvent.Template;
                return IconUtils.GetIcon(template.CurrencyIcon);
            }
            return IconUtils.GetIcon("icon_currency_" + Currency.ToString().ToLower());
        }

        public Sprite GetSubIcon()
        {
            return null;
        }

        public string GetDescription()
        {
            var currName = Loca.Get("currency_" + Currency.ToString().ToLower());
            // Fills the currency and amount placeholders of the "balance_action_text" template.
            return Loca.Get("balance_action_text", "currency", currName, "amount", Amount.ToString());
        }

        public string GetAmountWithName()
        {
            var currName = Loca.Get("currency_" + Currency.ToString().ToLower());
            // With Amount 5 this gives "5x " followed by the localized currency name.
            return Amount + "x " + currName;
        }

        public bool PlayExecuteEffect(Vector3 startPos)
        {
            // Only Premium gets its own sprite and drop location; every other currency, Event
            // included, flies to the default ones. The method always returns true after publishing
            // the effect.
            var currSprite = Currency == Currency.Premium ? "icon_currency_premium" : "icon_currency_default";
            var destination = Currency == Currency.Premium ? BalanceWidget.Instance.PREMIUM_DROP_LOCATION : BalanceWidget.Instance.DEFAULT_DROP_LOCATION;
            var effect = new CollectEffect(IconUtils.GetIcon(currSprite), startPos, destination, Amount, true, "DroppedResourceEffect");
            ServiceLocator.Instance.GetService<IMessageBus>().Publish(new EffectMessage(this, effect));
            return true;
        }

        public ProductRarity GetRarity()
        {
            // Premium grants are legendary and all other currencies are common.
            return Currency == Currency.Premium ? ProductRarity.legendary : ProductRarity.common;
        }
    }
}

namespace GalsaNia.Quatatia.Modules.Triggers.Actions
{
    /// <summary>
    /// Holds only the amount bounds and the currency; the attribute ties it to GrantBalanceAction.
    /// </summary>
    [ActionGenerator(typeof(GrantBalanceAction))]
    public class GrantSpecificBalanceAction : VOGeneratableAction
    {
        /// <summary>
        /// The minimum amount of currency to be granted.
        /// </summary>
        [JsonProperty("min_amount")]
        public int MinAmount { get; set; }
        /// <summary>
        /// The maximum amount of currency to be granted.
        /// </summary>
        [JsonProperty("max_amount")]
        public int MaxAmount { get; set; }
        /// <summary>
        /// The currency to be granted.
        /// </summary>
        [JsonProperty("currency")]
        public Currency Currency { get; set; }
    }
}
