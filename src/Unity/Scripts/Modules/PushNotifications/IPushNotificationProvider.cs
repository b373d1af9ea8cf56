namespace GalsaNia.Quatatia.Modules.PushNotifications
{
    /// <summary>
    /// Push Notification provider if special data are required
    /// </summary>
    public interface IPushNotificationProvider
    {
        /// <summary>
        /// Cancels the notifications this notification provider is responsible for
        /// </summary>
        void CancelNotifications();
    }
}
