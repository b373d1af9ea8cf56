/*
 * Variant of ParkManager for another user's park. It reports the user id given to its constructor,
 * and its empty SpawnWaste override means loading this park creates no waste entities and reports
 * nothing to the waste manager.
 */
using System.Collections.Generic;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.WebServices;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.User;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Waste.Entities;

namespace GalsaNia.Quatatia.Games.Zoo2
{
    public class FriendParkManager : ParkManager
    {
        private readonly string _userId;

        public FriendParkManager(IMessageBus messageBus, ParkService parkService, IEntityManager entityManager, IUserManager userManager, string userId) : base(messageBus, parkService, entityManager, userManager)
        {
            _userId = userId;
        }

        protected override string UserId
        {
            get
            {
                return _userId;
            }
        }

        protected override void SpawnWaste(IEnumerable<VOWaste> waste)
        {
        }
    }
}
