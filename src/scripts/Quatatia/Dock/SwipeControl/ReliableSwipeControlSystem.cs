/*
 * Decides which WrappedScrollView lists under this object may take swipe input, so only the
 * topmost notification, window or the whole screen scrolls. It recomputes that set whenever a
 * window or popup opens or closes, disables every list on a block message and recomputes on a
 * release message. Subscriptions are made in Awake and cancelled in OnDestroy.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Navigator.Messages;
using GalsaNia.Scripts.UI;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Windows;
using UnityEngine;

namespace GalsaNia.Quatatia.Helper
{
    public class ReliableSwipeControlSystem : MonoBehaviour
    {
        private IMessageBus _bus;
        private List<MessageSubscriptionToken> _tokens = new List<MessageSubscriptionToken>();

        /// <summary>
        /// Requires the service locator to hold an IMessageBus before this component wakes.
        /// </summary>
        public void Awake()
        {
            _bus = ServiceLocator.Instance.GetService<IMessageBus>();
            _tokens.Add(_bus.Subscribe<WindowOpenedMessage>(OnSwipeListOrderMayhaveChanged));
            _tokens.Add(_bus.Subscribe<WindowClosedMessage>(OnSwipeListOrderMayhaveChanged));
            _tokens.Add(_bus.Subscribe<PopupOpenedMessage>(OnSwipeListOrderMayhaveChanged));
            _tokens.Add(_bus.Subscribe<PopupClosedMessage>(OnSwipeListOrderMayhaveChanged));
            _tokens.Add(_bus.Subscribe<SwipeControlMessage>(OnSwipeControlMessage));
        }

        /// <summary>
        /// Unsubscribes every token taken in Awake, so no handler runs on a destroyed component.
        /// </summary>
        public void OnDestroy()
        {
            _tokens.ForEach(_bus.Unsubscribe);
        }

        private void OnSwipeListOrderMayhaveChanged(MessageBase msg)
        {
            RefreshSwipes();
        }

        private void OnSwipeControlMessage(SwipeControlMessage msg)
        {
            switch (msg.Type)
            {
                case SwipeControlMessage.BLOCK_SWIPECONTROLS:
                    DisableAllSwipes();
                    break;
                case SwipeControlMessage.RELEASE_SWIPECONTROLS:
                    RefreshSwipes();
                    break;
            }
        }

        private void DisableAllSwipes()
        {
            var swipeListControls = GetComponentsInChildren<WrappedScrollView>();
            // All stops at the first false; the assignment yields true, so every list is visited
            // and disabled.
            swipeListControls.All(each => each.InputDisable = true);
        }

        private void RefreshSwipes()
        {
            //Disable all Swipes for List inside Window      
            var swipeListControls = GetComponentsInChildren<WrappedScrollView>();
            // Every list starts disabled; only lists inside the chosen topmost container are
            // turned back on.
            swipeListControls.All(each => each.InputDisable = true);

            // GetComponentsInChildren skips inactive objects by default, so closed windows and
            // notifications are not counted.
            var activePopups = GetComponentsInChildren<BaseWindow>();
            var activeNotifications = GetComponentsInChildren<INotification>();
            // A notification outranks any window; the last one in hierarchy order is taken as
            // topmost, as later siblings draw on top in Unity UI. If it is not an
            // AbstractNotification, every list stays disabled.
            if (activeNotifications.Count() > 0)
            {
                AbstractNotification popup = activeNotifications.LastOrDefault() as AbstractNotification;
                if (popup != null)
                {
                    var swipeListControlsPopup = popup.GetComponentsInChildren<WrappedScrollView>();
                    foreach (var x in swipeListControlsPopup)
                    {
                        x.InputDisable = false;
                    }
                }
            }
            else if (activePopups.Count() > 0)
            {
                BaseWindow popup = activePopups.LastOrDefault();
                if (popup != null)
                {
                    var swipeListControlsPopup = popup.GetComponentsInChildren<WrappedScrollView>();
                    foreach (var x in swipeListControlsPopup)
                    {
                        x.InputDisable = false;
                    }
                }
            }
            else
            {
                // With no window or notification open, every list under this object scrolls again.
                foreach (var x in swipeListControls)
                {
                    x.InputDisable = false;
                }
            }
        }
    }
}
