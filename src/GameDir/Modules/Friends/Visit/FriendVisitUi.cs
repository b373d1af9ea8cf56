/*
 * Switches the HUD between a friend-park view and an own-park view, depending on whether a visit
 * subject is set. Park-switch messages from the bus choose the subject: a foreign park gives the
 * visiting friend, and the own park gives null. Every assignment to Subject runs Refresh. Refresh
 * toggles the two object groups, hooks the minigame's progress event, and shows the friend's
 * avatar, speech bubble and park title. Leave and the de-initialisation handler unhook that event
 * before clearing the subject, because Refresh itself never unhooks it.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using GalsaNia.Quatatia.Modules.Windows.Messages;

using GalsaNia.Quatatia.Modules.Friends.Scripts;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Modules.Minigames;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Services;
using Assets.Quatatia.Park.Messages;
using GalsaNia.Core.Application;
using GalsaNia.Scripts.UI;

using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Modules.Friends;

using GalsaNia.Core.Game.Entities;


	class FriendVisitUi : ViewModelBehavior
	{
		public GameObject[] FriendParkUi;
		public GameObject[] OwnParkUi;
		public FriendLevelBar FriendLevelBar;
		public Text FriendText;
		public GameObject FriendBubble;
		public UIGameEntityView AvatarView;
        public Text ZooTitle;
        
        IFriendsUiSubject _subject;
        ILocalization _loca;
        IFriendsManager _friends;
        IInstanceManager _instanceManager;

        /// <summary>
        /// The setter has a side effect: every assignment, null included, re-runs Refresh, so
        /// assigning Subject is how the UI is switched.
        /// </summary>
        public IFriendsUiSubject Subject
        {
            get                     
            {
                return _subject;
            }
            
            set
            {
                _subject = value;
                Refresh();
            }
        }

        private void Refresh()
        {
            // With a subject, the friend-park objects are shown and the own-park objects hidden;
            // with null it is the reverse.
            foreach (GameObject obj in FriendParkUi)
                obj.SetActive(this.Subject != null);
            
            foreach (GameObject obj in OwnParkUi)
                obj.SetActive(this.Subject == null);
            
            if (Subject != null)
            {
				Subject.ActiveMinigame.OnProgressChanged += OnMinigameProgress;
				// The bubble text key is built from the lower-cased minigame type, so a type named
				// Foo gives the key friend_text_minigame_foo.
				ShowMinigameText(Loca.Get("friend_text_minigame_" + Subject.ActiveMinigame.Type.ToString().ToLower()));

                AvatarView.GameEntity = UIGameEntityRenderer.CreateAvatar (Subject.Friend.Avatar);
                (AvatarView.GameEntity.Renderer as MeshRenderModule).PrefabInstance.GetComponentInChildren<Text>().gameObject.SetActive(false);

                // The title lookup gets the pair "user" and the friend's name alongside the key.
                ZooTitle.text = Loca.Get("zoo_name", new string[]{"user", Subject.Friend.Name});
            }
        }

		private void ShowMinigameText(string text) {
			FriendText.text = text;
			this.FriendBubble.SetActive(true);
			// Hiding is scheduled by method name, so HideFriendBubble must keep that exact name;
			// each call schedules another hide 8 seconds later.
			this.Invoke("HideFriendBubble", 8);
		}

		private void OnMinigameProgress(bool isDone){
			// Plays the happy animation on every progress change, whether or not isDone is set.
			AvatarView.GameEntity.GetModule<AnimationModule>().PlayAnimation("default_happy");
		}

        
        protected override void registerServices()
        {
            base.registerServices();
            // _instanceManager and _friends are what OnParkSwitched needs to decide which subject
            // to show.
            this._instanceManager = this._serviceLocator.GetService<IInstanceManager>();
            this._loca = this._serviceLocator.GetService<ILocalization>();
            this._friends = this._serviceLocator.GetService<IFriendsManager>();
        }

        // Use this for initialization
        protected override void Init()
        {
            base.Init();

            // Hide the minigame section
            Subject = null;

            this.AddSubscribtionForCleanup(
                this._bus.Subscribe<ParkSwitchedMessage>(this.OnParkSwitched)
            );

			this.AddSubscribtionForCleanup(
                this._bus.Subscribe<ShowMinigameTextMessage>(this.OnShowMinigameText)
			);
            this.AddSubscribtionForCleanup(
                this._bus.Subscribe<DeInitializeApplicationMessage>(this.OnDeInit)
            );
        }

		private void OnDeInit(DeInitializeApplicationMessage obj) {
			// Unhooks before clearing, since once Subject is null the minigame can no longer be
			// reached from here.
			if (Subject != null) {
				Subject.ActiveMinigame.OnProgressChanged -= OnMinigameProgress;
				Subject = null;
			}
		}

		private void OnShowMinigameText (ShowMinigameTextMessage obj)
		{
			ShowMinigameText(obj.Text);
		}

		public void Leave() {
			// Requires an active visit; calling Leave while in the own park throws.
			if (this.Subject == null) throw new InvalidOperationException();
			// Order matters: unhook while Subject is still set, tell the visit to go back, then
			// clear Subject so Refresh restores the own-park UI.
			Subject.ActiveMinigame.OnProgressChanged -= OnMinigameProgress;
			Subject.GoBack();
			Subject = null;
		}

		public void ShowStatistics() {
			// For debug purposes
			_bus.Publish<ShowPopupMessage>(new ShowTextMessage(this, "Fenster: Freunde-Statistik.", "Platzhalter"));
		}

		private void HideFriendBubble() {
			this.FriendBubble.SetActive(false);
		}

        private void OnParkSwitched(ParkSwitchedMessage obj)
        {
            // IsOwn being false means the current instance is a friend's park, so the visit object
            // that hosts the minigame becomes the subject.
            if (!this._instanceManager.IsOwn)
            {
				Subject = this._friends.Visits.GetVisitingFriend();
            }
            else
            {
                Subject = null;
            }
        }
	}
