/*
 * Runs one visit to a friend's park: it switches the scene, starts a random minigame hosted by
 * itself, and later returns to the player's own park. Execute and GoBack drive the switches
 * through bus messages that carry callbacks. The loading screen is shown before each switch and
 * hidden in those callbacks. The minigame created in Execute is the shared state: JobDone,
 * ActiveMinigame, Accelerate and SwitchToOwnPark all read it, so they assume Execute's switch
 * callback has already run. Progress on the game is relayed to OnJobDone subscribers, and GoBack
 * raises OnReturn.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Util;
using GalsaNia.Core.Service;
using GalsaNia.Core.Messages;

using GalsaNia.Quatatia.Services;
using Assets.Quatatia.Park.Messages;

using GalsaNia.Quatatia.Modules.Friends;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Windows.Messages;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Modules.Minigames;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Modules.Friends.Payment.Commands;
using GalsaNia.Quatatia.Modules.Popularity;
using GalsaNia.Quatatia.Modules.Visitors;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.PathNetwork;

    class FriendParkVisit : IFriendsUiSubject, IMinigameHost
    {
		IMessageBus _messageBus;
		IInstanceManager _instanceManager;
		IMinigameManager _minigames;
		IMinigame _game;
		IPaymentManager _paymentManager;
		IPopularityManager _popularityManager;
		IFactoryManager _factoryManager;
		
        /// <summary>
        /// Raised on each progress change of the minigame, not only when every job is finished.
        /// </summary>
        public event FriendVisitReturn OnJobDone;
		public event FriendVisitReturn OnReturn;

        public FriendParkVisit(IFriend friend, IMessageBus messageBus, IInstanceManager instanceManager, IMinigameManager minigames, IPaymentManager paymentManager, IPopularityManager popularityManager, IFactoryManager factoryManager)
        {
            _messageBus = messageBus;
			_instanceManager = instanceManager;
            _minigames = minigames;
			_paymentManager = paymentManager;
			_popularityManager = popularityManager;
			_factoryManager = factoryManager;
            Friend = friend;
        }

        protected virtual void OnOnJobDone(IFriendsUiSubject subject)
        {
            // Copies the delegate to a local first, so an unsubscribe between the null check and
            // the call cannot leave a null handler.
            FriendVisitReturn handler = OnJobDone;
            if (handler != null)
                handler(subject);
        }

        protected virtual void OnOnReturn(IFriendsUiSubject subject)
        {
            FriendVisitReturn handler = OnReturn;
            if (handler != null)
                handler(subject);
        }

        public IFriend Friend { get; private set; }
        /// <summary>
        /// True once the jobs-done counter equals the total, e.g. 3 of 3.
        /// </summary>
        public bool JobDone { get { return _game.JobsDone == _game.TotalJobs; } }
        public bool PayedJobsDone { get; set; }
        public IMinigame ActiveMinigame { get { return _game; } }

        #region Public methods
        public void Execute()
        {
            // Show loading screen
            _messageBus.Publish(
                new ShowLoadingScreenMessage(Loca.Get("visit_friend_load_friend_park", new string[]{"friendName", this.Friend.Name}), this) {
                    UserName = Friend.Name
                }
            );

            // Switch into the friend park
            this.SwitchToFriendPark( () => 
                {
                    // This callback runs only after the friend park has been switched in.
                    this.SpawnVisitors();

                    // Start a mini game
                    this._game = this._minigames.StartRandomMinigame(this);
					// Subscribed here so later progress is forwarded as OnJobDone; the loading
					// screen is hidden only after the game exists.
					_game.OnProgressChanged += OnProgressChanged;
                    // Closing the loading screen will start the camera movement in to the friend park and signal that we can start the mini games.
                    this._messageBus.Publish( new HideLoadingScreenMessage(this) );
                }
            );
        }

        /// <summary>
        /// Spawns count random visitors in the current park, each at a random spot inside a
        /// randomly chosen nav rect, and adds them all in one batch.
        /// </summary>
        public void DebugSpawnVisitor(int count = 1) {
            var entities = new List<GameEntity>();
            var factory = _factoryManager.GetFactory<VisitorFactory>();
            
            for (var i = 0; i < count; i++) {
                // The template is picked at random from VisitorManager's list, and each visitor
                // gets newly created visitor data.
                var template = VisitorManager.VISITOR_TYPES[UnityEngine.Random.Range(0, VisitorManager.VISITOR_TYPES.Length)];
                var vo = new VisitorData();

                var entity = factory.CreateEntity(template, vo);

                var navRects = _instanceManager.Current.PathManager.GetNavRectsInPark();
                var navRectCount = navRects.Count();
                
                var rect = navRects.ElementAt(UnityEngine.Random.Range(0, navRectCount - 1));
                
                // Keeps the spawn point between X+1 and X2-1, and likewise for Y, so it lies
                // inside the rect rather than on its border.
                entity.Spatial.MoveTo(
                    UnityEngine.Random.Range(rect.Area.X + 1, rect.Area.X2 - 1),
                    UnityEngine.Random.Range(rect.Area.Y + 1, rect.Area.Y2 - 1)
                );

                entities.Add(entity);
            }

            // All spawned entities are added together on the GameObject layer after the loop.
            _instanceManager.Current.EntityManager.AddEntities(entities, "GameObject");
        }

        #endregion
        
        #region Private Methods
        private void SpawnVisitors()
        {
        }
        
        /// <summary>
        /// Lets the player pay to finish the friend's jobs. It does nothing when they are already
        /// done, and in that case onAccelerateConfirmed is never called.
        /// </summary>
        public void Accelerate(Action onAccelerateConfirmed)
        {
            if (!JobDone)
            {
                // The price comes from the "complete_friend_jobs" buy option of the payment
                // manager.
                CompleteFriendJobsRequest cmd = new CompleteFriendJobsRequest(this, this._paymentManager.GetBuyOption("complete_friend_jobs"));
                // The callback runs only if the player confirms and ExecuteRequest returns true,
                // so a failed payment leaves the caller unnotified.
                cmd.ShowConfirmationPopup(Loca.Get("popup_buy_help_friend_title"), Loca.Get("popup_buy_help_friend_content"), 
                                  delegate(INotification not) { if (this._paymentManager.ExecuteRequest(cmd)) onAccelerateConfirmed(); }, "icon_fast_forward", null, "alert_button_yes");
            }
        }

        /// <summary>
        /// Is called, when a minigame has a state change
        /// </summary>
        /// <param name="isDone">Is the game done succesfully</param>
        private void OnProgressChanged(bool isDone) {
            // Notify subscribers
            OnOnJobDone(this);
        }

        /// <summary>
        /// Returns to the own park
        /// </summary>
        public void GoBack() {
            // OnReturn is raised right after the coroutine is started, without waiting for the own
            // park to load.
            ServiceLocator.Instance.GetService<ICoroutineStarter>().StartCoroutine(this.SwitchToOwnPark());         
            // Notify subscribers
            OnOnReturn(this);
        }
        
        private IEnumerator SwitchToOwnPark() {
            _messageBus.Publish(new ShowLoadingScreenMessage(Loca.Get("visit_friend_load_own_park"), this));
            
            yield return null; // forces one frame

            // Cleanup runs between two frame yields, after the loading screen message and before
            // the own-park switch is requested.
            this._game.Cleanup();

            // One more frame passes before the switch message; its callback hides the loading
            // screen once the own park is in place.
            yield return null;

            // Switch to own park
            this._messageBus.Publish( new SwitchToOwnParkMessage(this, delegate() { this._messageBus.Publish(new HideLoadingScreenMessage(this)); }) );
        }
        
        /// <summary>
        /// Visit friend park
        /// </summary>
        private void SwitchToFriendPark(Action onSwitched) {
            // Passes the friend's Id, so the handler knows which park to load, along with the
            // callback to run after the switch.
            this._messageBus.Publish(new SwitchToFriendParkMessage(this, Friend.Id, onSwitched));
        }
        #endregion
    }
