/*
 * Price built from several sub-prices and always serialized with type Composite. Its icon and
 * tooltip come from the first sub-price, and it requires confirmation when any sub-price does.
 */
using System;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Modules.ToolTips;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GalsaNia.Quatatia.Payment
{
    [Serializable]
    public class VOCompositePrice : IBasePrice
    {
        [JsonProperty("amount")]
        public uint Amount { get; set; }
        [JsonProperty("type")]
        public PriceType Type { get { return PriceType.Composite; } }
        [JsonProperty("prices")]
        public List<IBasePrice> Prices { get; set; }

        [JsonProperty("min_level")]
        public uint MinLevel { get; set; }

        public Sprite GetIcon()
        {
            // Prices must be non-empty, because First throws InvalidOperationException on an empty
            // list.
            return Prices.First().GetIcon();
        }

        public IToolTipConfig GetToolTipConfig(PriceToolTipTrigger trigger)
        {
            return Prices.First().GetToolTipConfig(trigger);
        }

        [JsonIgnore]
        public bool UserConfirmationRequired => Prices.Any(e=>e.UserConfirmationRequired);
    }
}
