/*
 * Defines a task that tracks the "friend_invites" statistic through its statistic-watching base
 * class. It supplies the friends icon and the localized task text, and clicking it opens the
 * friends window.
 */
using System;
using System.ComponentModel;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Friends;
using GalsaNia.Quatatia.Modules.Friends.Messages;
using GalsaNia.Quatatia.Modules.Friends.Scripts;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Services;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
    [Description("Invited X amount of friends.")]
    [Serializable]
    public class FriendsInvitedCondition : StatisticChangedCondition
    {
        [NonSerialized]
        private IFriendsManager _friendsManager;

        protected override string StatisticField
        {
            get
            {
                // This is the statistic key the base class reads to compare progress with Target.
                return "friend_invites";
            }
        }

        public override Sprite GetIcon()
        {
            return IconUtils.GetIcon("icon_friends");
        }

        public override Sprite GetAdditionalIcon()
        {
            return null;
        }

        public override string GetAdditionalIconText()
        {
            return null;
        }

        public override string GetTaskText()
        {
            // The target count is passed as a string for the "amount" placeholder.
            return Loca.Get("task_invited_friends_text", "amount", this.Target + string.Empty);
        }

        public override string GetTooltip()
        {
            return string.Empty;
        }

        public override void OnClick()
        {
            _bus.Publish(new Navigate(this, typeof(FriendsWindow), NavigateAction.Show, WindowMode.ShowBalance));
        }
    }
}
