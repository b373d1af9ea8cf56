using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.User.Messages;

namespace GalsaNia.Quatatia.Modules.ZooLevel
{
    public interface IZooLevelManager : IInitializableService
    {
        /// <summary>
        /// Returns the current level of the user.
        /// </summary>
        int ZooLevel { get; }

        /// <summary>
        /// Changes the zoo level of the user.
        /// </summary>
        /// <param name="newLevel">The new level of the user.</param>
        void ChangeZooLevel(int newLevel);
    }

    /// <summary>
    /// Holds the user's level. It is set from user data and by ChangeZooLevel, whichever runs last
    /// wins, and no change message is published.
    /// </summary>
    public class ZooLevelManager : InitializableService, IZooLevelManager
    {
        public ZooLevelManager(IMessageBus messageBus)
            : base(messageBus)
        {
            // Subscribed in the constructor, so the level is taken even before InitializeSelf
            // runs.
            messageBus.Subscribe<UserDataReceivedMessage>(OnUserReceived);
        }

        public int ZooLevel { get; private set; }

        protected override void DeInitializeSelf()
        {
        }

        protected override void InitializeSelf()
        {
            // There is nothing to load, so the service marks itself initialised straight away.
            IsInitializedSelf = true;
        }

        public void ChangeZooLevel(int newLevel)
        {
            ZooLevel = newLevel;
        }

        private void OnUserReceived(UserDataReceivedMessage msg)
        {
            ZooLevel = msg.UserData.ZooLevel;
        }
    }
}
