/*
 * Push notification kinds; the first four take 0 to 3, DebugTest is 15 and LoginReward is 4.
 */
namespace GalsaNia.Quatatia.Modules.PushNotifications
{
    /// <summary>
    /// Notification trigger types
    /// </summary>
    public enum PushNotificationType
    {
        ConstructionFinished,
        BreedingFinished,
        UpgradeFinished,
        TaskExpired,
        DebugTest = 15,
        LoginReward = 4
    }
}
