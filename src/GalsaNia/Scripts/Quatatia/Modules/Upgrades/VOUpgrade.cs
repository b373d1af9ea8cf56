/*
 * Holds one saved upgrade of an entity. The upgrade id and completion time are mapped from JSON,
 * while Finished marks it done and UpgradeModule resolves Template from the id.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Upgrades;
using GalsaNia.Quatatia.Payment;
using Newtonsoft.Json;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Upgrades {
    public class VOUpgrade {
        
        public VOUpgrade() {
        }
        
        [JsonProperty("upgrade_id")]
        public string UpgradeId { get; set; }

        [JsonProperty("completion_time")]
        public EpochTime CompletionTime { get; set; }

        public bool Finished { get; set; }

        public VOUpgradeTemplate Template { get; set; }

    }
}
