/*
 * Internal hooks for a mobile platform: forcing authentication, forwarding achievement progress
 * responses and showing the achievements UI.
 */
namespace GalsaNia.Quatatia.Modules.Achievements.MobilePlatforms
{
    internal interface IMobilePlatformManager
    {
        void ForceAuthenticate();

        void ProgressResponseReceived(AchievementTask task);

        void ShowAchievementsUI();
    }
}
