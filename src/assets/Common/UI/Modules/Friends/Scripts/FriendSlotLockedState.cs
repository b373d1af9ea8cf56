/*
 * Shows a lock over a friend slot only while the slot's state is Closed, and hides it for a null
 * slot or any other state.
 */
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.User;
using GalsaNia.Scripts.UI;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Friends.Scripts
{
    public class FriendSlotLockedState : MonoBehaviour
    {
        public LevelLockComponent Lock;
        
        private FriendSlot _friendSlot;

        public FriendSlot FriendSlot
        {
            get
            {
                return this._friendSlot;
            }
            set
            {
                this._friendSlot = value;
                this.Refresh();
            }
        }
        
        private void Refresh()
        {
            if (this.FriendSlot == null || this.FriendSlot.State != FriendSlotState.Closed)
            {
                base.gameObject.SetActive(false);
            }
            else
            {
                base.gameObject.SetActive(true);
                // Passes the fixed value 99 to the lock with the Locked state.
                this.Lock.Refresh(99, LevelLockState.Locked);
            }
        }
    }
}
