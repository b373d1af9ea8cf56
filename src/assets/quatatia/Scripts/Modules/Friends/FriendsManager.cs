/*
 * The central friends service. It builds five helper managers through the service locator, starts
 * and stops them along with itself, and forwards friend news from each park simulation tick to
 * four of them. FriendsInfo comes from UserDataReceivedMessage and must be set before
 * InitializeSelf, because RefreshFriends reads its slot count. When getFriends completes, job
 * dates are copied from the old list, the list is replaced and FriendsChangedMessage is published.
 * The service counts as initialized only after that.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;

using GalsaNia.Quatatia.Modules.Friends.ManagerHelper;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.User.Messages;
using GalsaNia.Quatatia.Modules.Friends.FriendGifts;
using GalsaNia.Quatatia.Modules.Friends.FriendVisitors;
using GalsaNia.Quatatia.Modules.Friends.Messages;

namespace GalsaNia.Quatatia.Modules.Friends
{
    public class FriendsManager : InitializableService, IFriendsManager
    {
        public const string FRIEND_BOOSTER_ID = "booster_friend";

        private List<IFriend> _friends = new List<IFriend>();

        private FriendsService _service;
        private ILocalization _loca;
        /// <summary>
        /// Taken from the result's total, not from the length of the list.
        /// </summary>
        private int _currentFriendCount;

        private FriendInviteManager _invites;
        private FriendVisitManager _visits;
        private FriendMessagesManager _messages;

        private IUserFriendsInfo _friendsInfo;
        private FriendGiftsManager _gifts;
        private FriendVisitorManager _friendVisitors;

        public FriendsManager(FriendsService service, IMessageBus bus, ILocalization loca) : base(bus)
        {
            _service = service;
            _loca = loca;

            // Subscribed in the constructor rather than in InitializeSelf, so user data that
            // arrives before initialization is still stored.
            _bus.Subscribe<UserDataReceivedMessage>(OnUserReceived);
        }

        public override int PriorityNum
        {
            get { return 9; }
        }

        public int CurrentFriendCount 
        {
            get { return _currentFriendCount; }
        }

        public IUserFriendsInfo FriendsInfo
        {
            get { return _friendsInfo; }
        }

        public bool HasFriendSlotsLeft
        {
            // True while the friend total is below MaxFriendSlots. For example, 10 slots with 9
            // friends gives true, and 10 slots with 10 friends gives false.
            get { return _friendsInfo.MaxFriendSlots > _currentFriendCount; }
        }

        public IEnumerable<IFriend> Friends
        {
            get { return _friends; }
        }

        void OnUserReceived(UserDataReceivedMessage obj)
        {
            _friendsInfo = obj.UserData;
            // _gifts is null until BuildHelper runs, so early user data only stores FriendsInfo.
            // The gift manager's own Initialize shows pending popups later.
            if (_gifts != null)
            {
                _gifts.FriendInfoChanged();
            }
        }

        protected override void InitializeSelf()
        {
            // The helpers must exist before the subscription and the Initialize calls below use
            // them.
            BuildHelper();

            AddSubscribtionForCleanup(_bus.Subscribe<ParkBackendSimulationMessage>(OnSimTick));

            // The handlers are attached before RefreshFriends queues the request, so they are in
            // place when the reply arrives.
            _service.getFriends.OnComplete += getFriends_OnComplete;
            _service.getFriends.OnError += getFriends_OnError;

            _invites.Initialize();
            _visits.Initialize();
            _messages.Initialize();
            _gifts.Initialize();
            _friendVisitors.Initalize();

            RefreshFriends();
        }

        /// <summary>
        /// Acts only when the visit helper exists. It casts the visiting friend to FriendParkVisit
        /// to reach its debug spawner.
        /// </summary>
        public void DebugSpawnVisitor(int count = 1)
        {
            if (_visits != null)
            {
                var m = _visits.GetVisitingFriend() as FriendParkVisit;
                m.DebugSpawnVisitor(count);
            }
        }

        private void BuildHelper()
        {
            var locator = ServiceLocator.Instance;

            // Each helper is built only when it is missing, so a later initialization reuses the
            // same instances along with their state.
            if (_invites == null)
            {
                _invites = locator.BuildInstance<FriendInviteManager>();
            }

            if (_visits == null)
            {
                _visits = locator.BuildInstance<FriendVisitManager>();
            }

            if (_messages == null)
            {
                _messages = locator.BuildInstance<FriendMessagesManager>();
            }

            if (_gifts == null)
            {
                _gifts = locator.BuildInstance<FriendGiftsManager>();
            }

            if (_friendVisitors == null)
            {
                _friendVisitors = locator.BuildInstance<FriendVisitorManager>();
            }
        }

        /// <summary>
        /// Unhooks the handlers attached in InitializeSelf and deinitializes each helper that was
        /// built. The helper instances are kept for reuse.
        /// </summary>
        protected override void DeInitializeSelf()
        {
            _service.getFriends.OnComplete -= getFriends_OnComplete;
            _service.getFriends.OnError -= getFriends_OnError;

            if (_invites != null)
            {
                _invites.DeInitialize();
            }

            if (_visits != null)
            {
                _visits.DeInitialize();
            }

            if (_messages != null)
            {
                _messages.DeInitialize();
            }

            if (_gifts != null)
            {
                _gifts.DeInitialize();
            }

            if (_friendVisitors != null)
            {
                _friendVisitors.DeInitialize();
            }
        }

        public IFriendInviteManager Invites
        {
            get { return _invites; }
        }

        public IFriendVisitManager Visits
        {
            get { return _visits; }
        }

        public IFriendMessagesManager Messages
        {
            get { return _messages; }
        }

        public IFriendGiftsManager Gifts
        {
            get { return _gifts; }
        }

        public void RefreshFriends()
        {
            // Asks for as many friends as the user has slots, starting at offset 0.
            _service.GetFriends(_friendsInfo.MaxFriendSlots, 0);
        }

        public void OnSimTick(ParkBackendSimulationMessage message)
        {
            // The same FriendNews object goes to all four helpers, in this order.
            _visits.FriendNewsReceived(message.Simulation.FriendNews);
            _invites.FriendNewsReceived(message.Simulation.FriendNews);
            _messages.FriendsNewsReceived(message.Simulation.FriendNews);
            _gifts.FriendNewsReceived(message.Simulation.FriendNews);
        }

        private void ShowGenericError()
        {
            ShowError(_loca.GetString("generic_connection_error_action"));
        }

        private void ShowError(string message)
        {
            _bus.Publish(new ShowErrorMessage(this, message));
        }

        void getFriends_OnComplete(GetFriendsResult result)
        {
            // Each name is cleaned with GetValidUnicode before the friend is synced or published.
            foreach (var friend in result.data)
            {
                friend.Name = friend.Name.GetValidUnicode();
                //friend update
                SynchFriendData(friend);
            }

            // The list is replaced only after the loop, because SynchFriendData reads the previous
            // list.
            _friends = result.data.Cast<IFriend>().ToList();
            _currentFriendCount = result.total;

            _bus.Publish(new FriendsChangedMessage(this, _friends, result.total, result.friend_jobs));

            // Set only in the completion handler. The error handler does nothing, so a failed call
            // leaves the flag unchanged.
            IsInitializedSelf = true;
        }

        /// <summary>
        /// For a friend that is already in the list, finds the relation entry whose UserId is not
        /// the friend's own id, in both the old and the new data. It then copies the old
        /// JobDoneDate onto the new entry.
        /// </summary>
        private void SynchFriendData(VOFriend friend)        
        {
            //update lastjob
            if (_friends != null)
            {
                IFriend MatchingFriend = _friends.FirstOrDefault(e => e.Id == friend.Id);
                if (MatchingFriend != null)
                {
                    VORelationInfo internalrelationship = MatchingFriend.Relation.Friends.First(e => e.UserId != friend.Id);
                    VORelationInfo externalrelationship = friend.Relation.Friends.First(e => e.UserId != friend.Id);

                    externalrelationship.JobDoneDate = internalrelationship.JobDoneDate;
                }
            }
        }

        private void getFriends_OnError(Core.WebServices.WebError obj)
        {
        }



    }
}
