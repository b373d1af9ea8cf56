/*
 * Describes one upgrade stage: its stage number, duration, required level, bonuses, required
 * products and price, plus display texts looked up from its id.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using Newtonsoft.Json;
 
namespace GalsaNia.Quatatia.Modules.Upgrades {
    
    [Serializable]
    public class VOUpgradeTemplate {
        
        private String _translation;
        private String _descriptionTranslation;
        
        public VOUpgradeTemplate() {
        }

        public string Id { get; set; }
        public int Stage { get; set; }

        /// <summary>
        /// Given in seconds: UpgradeModule divides it by 3600 to price acceleration and uses it as
        /// the full remaining time when no completion time exists.
        /// </summary>
        [JsonProperty("upgrade_duration")]
        public int UpgradeDuration { get; set; }

        [JsonProperty("min_level")]
        public int MinLevel { get; set; }

        [JsonProperty("upgrade_boni")]
        public List<VOUpgradeBonusTemplate> UpgradeBoni { get; set; }

        [JsonProperty("required_products")]
        public List<VOProductEntry> RequiredProducts { get; set; }

        public IBasePrice Price { get; set; }
        public string Icon { get; set; }
        
        public String Translation {
            get {
                // Looked up once from Id plus "_name" and cached, so this instance keeps the first
                // text it received; the description below works the same way.
                if (_translation == null) {
                    _translation = Loca.Get(Id + "_name");
                }
                return _translation;
            }
        }
        
        public String DescriptionTranslation {
            get {
                if (_descriptionTranslation == null) {
                    _descriptionTranslation = Loca.Get(Id + "_description");
                }
                return _descriptionTranslation;
            }
        }
    }
}
