/*
 * Fills a friend detail panel with the selected friend's name, avatar, counts and two progress
 * bars, and switches between an info tab and a messages tab. Assigning Friend is the entry point:
 * it resets the panel to the info tab only when a different friend arrives, always refreshes the
 * stats, and passes the friend on to the messages view. Stats appear only for accepted friends;
 * any other state, or no friend, shows the "no friend" panel instead. Delete requests go up the
 * hierarchy as a Unity message.
 */
using GalsaNia.Quatatia.Modules.Achievements;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Hints;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.User.Level;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Friends.Scripts
{
    public class FriendDetails : ViewModelBehavior
    {
        
        public Text Name;
        
        public GalsaNia.Scripts.UI.UIGameEntityView AvatarView;
        
        public HintViewModel Hint;
        
        public Text ExtensionCount;
        
        public Text Level10Bred;
        
        public Text BabiesCount;
        
        public FriendMessages Messages;
        
        public GameObject Infos;
        
        public GameObject NoFriendInfo;
        
        public Button MessagesButton;
        
        public Button VisitFriendButtonText;
        
        public ProgressBar AchievementProgress;
        
        public ProgressBar DistinctAnimalsProgress;
        
        private IFriend _friend;
        
        /// <summary>
        /// Resolved in registerServices; UpdateFriendInfos needs it, so the panel must be
        /// registered before a friend is shown.
        /// </summary>
        private IAchievementManager _achievements;

        protected override void registerServices()
        {
            base.registerServices();
            _achievements = _serviceLocator.GetService<IAchievementManager>();
        }

        public IFriend Friend
        {
            get
            {
                return _friend;
            }
            set
            {
                // A new friend counts as changed unless both the old and the new friend are
                // non-null and share an Id. Swapping A for B jumps back to the info tab, but
                // reassigning A (for example after a data update) keeps an open messages tab open.
                bool friendChanged = true;
                if (this._friend != null && value != null)
                {
                    friendChanged = this._friend.Id != value.Id;
                }
                this._friend = value;
                if (friendChanged)
                {
                    this.ShowInfos();
                }
                // Runs on every assignment, including null, so the panel never shows stats for a
                // friend who was removed or is no longer accepted.
                this.Refresh();
                if (this.Messages != null)
                {
                    this.Messages.Friend = value;
                }
            }
        }
        
        public void ShowInfos()
        {
            if (Infos != null)
            {
                Infos.SetActive(true);
            }
            if (this.Messages != null)
            {
                this.Messages.gameObject.SetActive(false);
            }
            this.CreateAvatar();
            // The hint id and its localized text use the same key, and Refresh applies the new
            // config at once.
            this.Hint.Config = new HintConfig("friends_window_hint", Loca.Get("friends_window_hint"));
            this.Hint.Refresh();
        }

        public void ShowMessages()
        {
            // Unlike ShowInfos this does not check Infos or Messages for null, so both must be
            // assigned in the scene.
            this.Infos.SetActive(false);
            this.Messages.gameObject.SetActive(true);
            this.Hint.Config = new HintConfig("friends_messages_window_hint", Loca.Get("friends_messages_window_hint"));
            this.Hint.Refresh();
        }
        
        public void DeleteFriend()
        {
            // SendMessageUpwards calls a method named DeleteInvite on this object and its
            // ancestors, passing the friend.
            base.SendMessageUpwards("DeleteInvite", this.Friend);
        }

        private void Refresh()
        {
            if (this.Friend != null && this.Friend.State == FriendState.Accepted)
            {
                this.UpdateFriendInfos();
            }
            else
            {
                this.ShowNoFriendInfo();
            }
        }

        private void UpdateFriendInfos()
        {
            this.NoFriendInfo.SetActive(false);
            this.Infos.SetActive(true);
            this.Name.text = this.Friend.Name;
            this.ExtensionCount.text = this.Friend.FriendExtensions.ToString();
            this.BabiesCount.text = this.Friend.AnimalBabyCount.ToString();
            this.Level10Bred.text = this.Friend.Level10AnimalCount.ToString();
            // Maximum is the number of animal templates in the factory, so the bar shows how many
            // distinct animals the friend owns out of all that exist.
            this.DistinctAnimalsProgress.MaxAmount = this._serviceLocator.GetService<IFactoryManager>().GetFactoryByEntityType(GameEntityTypeZoo.ANIMALS).GetTemplates().Count();
            this.DistinctAnimalsProgress.CurrentAmount = this.Friend.DistinctAnimals;
            // Maximum is the total count of levels across all achievement templates, for example
            // templates with 3 and 5 levels give 8.
            this.AchievementProgress.MaxAmount = this._achievements.AchievementTemplates.Sum((VOAchievement e) => e.AchievementLevels.Length);
            this.AchievementProgress.CurrentAmount = this.Friend.UserAchievementCount;
            // The visit button can be pressed only while the relation records that the user has
            // not yet helped this friend.
            this.VisitFriendButtonText.interactable = !this.Friend.Relation.HelpedFriend(this.Friend.Id);
            this.CreateAvatar();
        }

        private void CreateAvatar()
        {
            if (this.Friend != null)
            {
                // Builds a fresh avatar entity from the friend's avatar data; this runs from both
                // ShowInfos and UpdateFriendInfos.
                this.AvatarView.GameEntity = GalsaNia.Scripts.UI.UIGameEntityRenderer.CreateAvatar(this.Friend.Avatar);
                (this.AvatarView.GameEntity.Renderer as MeshRenderModule).PrefabInstance.GetComponentInChildren<Text>().gameObject.SetActive(false);
            }
        }
        
        private void ShowNoFriendInfo()
        {
            this.NoFriendInfo.SetActive(true);
            this.Infos.SetActive(false);
        }
    }
}
