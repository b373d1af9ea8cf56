using System;
using GalsaNia.Quatatia.Modules.Upgrades;
 
namespace GalsaNia.Quatatia.Modules.Upgrades {
    
    /// <summary>
    /// Amount is a float. UpgradeModule truncates it to int when showing MONEY_CAP values.
    /// </summary>
    [Serializable]
    public class VOUpgradeBonusTemplate {
        
        public VOUpgradeBonusTemplate() {
        }
        
        #region Properties

        /// <summary>
        /// What kind of bonus is it.
        /// </summary>
        public UpgradeType Type { get; set; }

        /// <summary>
        /// Amount of UpgradeType
        /// </summary>
        public float Amount { get; set; }

        #endregion
    }
}
