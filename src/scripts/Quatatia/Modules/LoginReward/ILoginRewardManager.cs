namespace GalsaNia.Quatatia.Modules.LoginReward
{
    /// <summary>
    /// Exposes the concrete VOLoginRewardData rather than ILoginRewardData. Fetch requests that
    /// data from the server.
    /// </summary>
    public interface ILoginRewardManager
    {
        /// <summary>
        /// Model containing reward template ids
        /// </summary>
        VOLoginRewardData LoginRewardData { get; }

        /// <summary>
        /// Updates the notifications and notify server.
        /// </summary>
        void UpdateNotificationsAndNotifyServer();

        /// <summary>
        /// Sends request to load RewardData from server
        /// </summary>
        void Fetch();
    }
}
