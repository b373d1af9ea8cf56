/*
 * Keeps a badge showing how many friend invites are pending, driven by
 * FriendInvitesReceivedMessage on the bus.
 */
using System;
using System.Linq;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Friends.Messages;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Quatatia.Helper;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Friends.Scripts
{
    public class FriendInviteInfo : ViewModelBehavior
    {
        public Text Count;
        
        /// <summary>
        /// Starts at 0, so the first nonzero count always shows the badge.
        /// </summary>
        private int _oldCount;

        protected override void registerServices()
        {
            base.registerServices();
            this._bus.Subscribe<GalsaNia.Quatatia.Modules.Friends.Messages.FriendInvitesReceivedMessage>(new Action<FriendInvitesReceivedMessage>(this.OnInvitesReceived));
        }

		private void OnInvitesReceived(GalsaNia.Quatatia.Modules.Friends.Messages.FriendInvitesReceivedMessage message)
        {
            // Zero hides the badge; any other count updates it only if it differs from the last
            // one, so repeated equal counts do nothing. A sequence 3, 0, 3 shows the badge again,
            // because the zero resets _oldCount.
            if (message.Count == 0)
            {
                base.gameObject.SetActive(false);
                this._oldCount = message.Count;
            }
            else if (this._oldCount != message.Count)
            {
                base.gameObject.SetActive(true);
                this.Count.text = string.Empty + message.Count;
                this._oldCount = message.Count;
            }
        }
    }
}
