/*
 * The catalogue data shared by every enclosure object of one kind. It holds the enclosure type it
 * may be placed in, its object category, the price to charge it, its bonus XP factor and its
 * upgrade templates.
 */
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Upgrades;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Quatatia.Park;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.EnclosureObjects
{
    [Serializable]
    public class VOEnclosureObjectTemplate : VOParkObjectTemplate
    {
        /// <summary>
        /// Placement code can compare this against an enclosure's type to decide where the object
        /// may go.
        /// </summary>
        [JsonProperty("allowed_enclosure_type")]
        public EnclosureType AllowedEnclosureType { get; set; }

        public EnclosureObjectType Type { get; set; }

        /// <summary>
        /// The interface type is kept, so the concrete price type has to be resolvable when the
        /// JSON is read.
        /// </summary>
        [JsonProperty("charge_price")]
        public IBasePrice ChargePrice { get; set; }

        [JsonProperty("bonus_xp_factor")]
        public int BonusXPFactor { get; set; }

        public List<VOUpgradeTemplate> Upgrades { get; set; }
    }
}
