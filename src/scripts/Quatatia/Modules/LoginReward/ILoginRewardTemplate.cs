using GalsaNia.Quatatia.Modules.Triggers.Actions;

namespace GalsaNia.Quatatia.Modules.LoginReward
{
    /// <summary>
    /// Pairs a number of days not played with the actions that grant its rewards.
    /// </summary>
    public interface ILoginRewardTemplate
    {
        /// <summary>
        /// Id of this template
        /// </summary>
        int Id { get; }

        /// <summary>
        /// Number of days the the ser has not played for this template
        /// </summary>
        int DaysNotPlayed { get; }

        /// <summary>
        /// action that grants the rewards for this template
        /// </summary>
        VOAction[] Rewards { get; }
    }
}
