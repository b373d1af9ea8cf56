/*
 * Game Center variant that keeps the base class's init, authentication and task collection but
 * leaves syncing, server progress responses and the post-login hook empty, so it reports nothing
 * to the platform.
 */
using GalsaNia.Core.Messages;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace GalsaNia.Quatatia.Modules.Achievements.MobilePlatforms
{
    public class IosGameCenterManager : AbstractMobilePlatformManager
    {
        private List<IAchievement> _gameCenterAchievements;

        public IosGameCenterManager(IMessageBus messageBus, IAchievementManager manager) : base(messageBus, manager)
        {
        }

        public override void ProgressResponseReceived(AchievementTask task)
        {
        }

        protected override void SyncPlatformProgress()
        {
        }

		protected override void OnAuthenticationSucess()
		{

		}
    }
}
