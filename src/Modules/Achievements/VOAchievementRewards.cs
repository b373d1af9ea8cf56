/*
 * JSON shape of an achievement's reward: two integer gains, mapped to "balance_gain" and
 * "balance_premium_gain".
 */
namespace GalsaNia.Quatatia.Modules.Achievements
{
    using Newtonsoft.Json;

    public class VOAchievementRewards
    {
        #region Constructors and Destructors

        public VOAchievementRewards()
        {
        }

        #endregion

        #region Public Properties

        [JsonProperty("balance_gain")]
        public int BalanceGain { get; set; }

        [JsonProperty("balance_premium_gain")]
        public int BalancePremiumGain { get; set; }

        #endregion
    }
}
