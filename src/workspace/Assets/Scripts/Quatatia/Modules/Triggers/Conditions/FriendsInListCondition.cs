/*
 * Defines a task whose progress is the number of accepted friends in the friends manager. It is
 * recalculated whenever a FriendsChangedMessage arrives, and clicking the task opens the friends
 * window.
 */
using System;
using System.ComponentModel;
using System.Linq;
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
    [System.ComponentModel.Description("Have X amount of friends.")]
    [Serializable]
    public class FriendsInListCondition : VOTaskCondition
    {
        /// <summary>
        /// The override only hides CalcStartCount from property grids. Reading and writing still go
        /// through the base class.
        /// </summary>
        [BrowsableAttribute(false)]
        public override bool CalcStartCount
        {
            get
            {
                return base.CalcStartCount;
            }
            set
            {
                base.CalcStartCount = value;
            }
        }

        [NonSerialized]
        private IFriendsManager _friendsManager;

        protected override int CalcProgress()
        {
            // Only accepted friends count. Invites and deleted entries are left out, so progress
            // can go down as well as up.
            return _friendsManager.Friends.Count(f => f.State == FriendState.Accepted);
        }

        protected override void Init()
        {
            // The manager is looked up in Init because the field is not serialized and is
            // therefore empty after deserialization.
            _friendsManager = ServiceLocator.Instance.GetService<IFriendsManager>();

            // The subscription is registered through the base class's Subscribe, which keeps the
            // handle for later release.
            Subscribe(_bus.Subscribe<FriendsChangedMessage>(OnFriendsChanged));
        }

        private void OnFriendsChanged(FriendsChangedMessage msg)
        {
            RefreshProgress();
        }

        public override UnityEngine.Sprite GetIcon()
        {
            return IconUtils.GetIcon("icon_friends");
        }

        public override UnityEngine.Sprite GetAdditionalIcon()
        {
            return null;
        }

        public override string GetAdditionalIconText()
        {
            return null;
        }

        public override string GetTaskText()
        {
            // The target is substituted for the "amount" placeholder of the localized task text.
            return Loca.Get("task_have_friends_text", "amount", this.Target + string.Empty);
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
