namespace GalsaNia.Quatatia.Modules.RewardCalendar
{
    /// <summary>
    /// Read-only view; changes go through IRewardCalendarManager, for example Collect.
    /// </summary>
    public interface IRewardCalendarData
    {
        /// <summary>
        /// The number of logindays of the current month
        /// </summary>
        int LoginDays { get; }

        /// <summary>
        /// Determines if reward can be collected
        /// </summary>
        bool RewardCollectible { get; }
    }
}
