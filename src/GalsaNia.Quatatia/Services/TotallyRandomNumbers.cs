using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.User.Messages;

namespace GalsaNia.Quatatia.Services
{
    /// <summary>
    /// Seeds the game's random numbers (UpRand) with the seed the server keeps for the user.
    /// </summary>
    public class TotallyRandomNumbers : InitializableService
    {
        public TotallyRandomNumbers(IMessageBus messageBus)
            : base(messageBus)
        {
            _bus.Subscribe<UserDataReceivedMessage>(OnUserReceived);
        }

        protected override void InitializeSelf()
        {
            IsInitializedSelf = true;
        }

        protected override void DeInitializeSelf()
        {
            IsInitializedSelf = false;
        }

        private void OnUserReceived(UserDataReceivedMessage msg)
        {
            UpRand.Seed(msg.UserData.RandomSeed);
        }
    }
}
