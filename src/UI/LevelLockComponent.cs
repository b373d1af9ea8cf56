/*
 * Shows a level's lock state. Refresh writes the level number and an optional price, then turns on
 * the image that matches the state and turns off the other two. Each of the three images and the
 * price display may be left unassigned; those are skipped.
 */
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Scripts;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Payment;

namespace GalsaNia.Scripts.UI
{
    public class LevelLockComponent : MonoBehaviour
    {
        public Image LockedState;
        public Image UnlockableState;
        public Image UnlockedState;
        public Text Level;
        public PriceDisplayConfig Price;

        public void Refresh(int level, LevelLockState state, IBasePrice price = null)
        {
            // The number is blanked once unlocked. Level 7 shows "7" when Locked or Unlockable and
            // an empty label when Unlocked. Level has no null check, so it must be assigned.
            Level.text = state == LevelLockState.Unlocked ? string.Empty : level.ToString();

            if (Price != null)
            {
                // Unlocked levels clear the price. Otherwise the given price is passed on, and it
                // is null when the caller omits it.
                Price.Price = state == LevelLockState.Unlocked ? null : price;
            }

            if (LockedState != null)
            {
                LockedState.gameObject.SetActive(state == LevelLockState.Locked);
            }

            if (UnlockableState != null)
            {
                UnlockableState.gameObject.SetActive(state == LevelLockState.Unlockable);
            }

            if (UnlockedState != null)
            {
                UnlockedState.gameObject.SetActive(state == LevelLockState.Unlocked);
            }
        }

    }
}
