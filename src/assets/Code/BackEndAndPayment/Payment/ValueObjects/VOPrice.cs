/*
 * Single-currency price with a JSON mapping. Its localization key and icon name are built from the
 * currency's enum name in lower case. The Event currency is the exception: its icon comes from the
 * first running currency-collection event.
 */
using System;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Events;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Modules.ToolTips;
using GalsaNia.Quatatia.Services;
using Newtonsoft.Json;
using System.Linq;
using UnityEngine;

namespace GalsaNia.Quatatia.Payment
{
    [Serializable, JsonObject]
    public class VOPrice : IPrice
    {
        public VOPrice()
        {
        }

        public VOPrice(uint price, Currency currency)
        {
            Amount = price;
            Currency = currency;
        }

        [JsonProperty("type")]
        public PriceType Type { get { return PriceType.Balance; } }

        [JsonProperty("price")]
        public uint Amount { get; set; }
        [JsonProperty("currency")]
        public Currency Currency { get; set; }

        [JsonProperty("min_level")]
        public uint MinLevel { get; set; }

        public IPrice Clone()
        {
            // Copies only Amount and Currency, so MinLevel is 0 in the clone.
            return new VOPrice(Amount, Currency);
        }

        /// <summary>
        /// Changes this instance and returns it for chaining; in an unchecked context a negative
        /// value wraps, so -1 becomes 4294967295.
        /// </summary>
        public IPrice SetPrice(int price)
        {
            Amount = (uint)price;
            return this;
        }

        public string GetCurrencyLocaKey()
        {
            // For example, Currency.Default gives "currency_default".
            return "currency_" + Currency.ToString().ToLower();
        }

        public Sprite GetIcon()
        {
            return IconUtils.GetIcon(GetIconName());
        }

        public string GetIconName()
        {
            if (Currency == Currency.Event)
            {
                // Throws InvalidOperationException when no current event has an
                // ICurrencyCollectionEvent template.
                ICurrencyCollectionEvent evt = (ICurrencyCollectionEvent)GalsaNia.Core.Service.ServiceLocator.Instance.GetService<IEventManager>().CurrentEvents.First(e => e.Template is ICurrencyCollectionEvent).Template;
                return evt.CurrencyIcon;
            }

            return "icon_currency_" + Currency.ToString().ToLower();
        }

        public IToolTipConfig GetToolTipConfig(PriceToolTipTrigger trigger)
        {
            return new ToolTipConfig(Loca.Get(GetCurrencyLocaKey()), string.Empty, trigger);
        }

        [JsonIgnore]
        public bool UserConfirmationRequired => Currency != Currency.Default;
    }
}
