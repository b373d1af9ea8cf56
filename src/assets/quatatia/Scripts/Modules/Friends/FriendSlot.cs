/*
 * An immutable pairing of a slot state with an optional friend, which is null by default.
 */
namespace GalsaNia.Quatatia.Modules.Friends
{
    public class FriendSlot
    {
        private FriendSlotState _state;
        private IFriend _friend;

        public FriendSlot(FriendSlotState state, IFriend friend = null) 
        {
            _state = state;
            _friend = friend;
        }

        public FriendSlotState State
        {
            get { return _state; }
        }

        public IFriend Friend
        {
            get { return _friend; }
        }
    }
}
