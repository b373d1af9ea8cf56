/*
 * Per-visitor side of purchase wishes. When the visitor's mood turns Happy and the change is
 * shown, a flag is set, and the next UpdateSimulation claims a free wish from the manager, or gets
 * null if none is free. Once the manager or a command marks that wish Dispose, the next update
 * shows a speech bubble for its store type, green when it was purchased, and forgets the wish.
 * Clicking a bubble opens a hint popup, and for an unfulfilled wish the popup offers a button that
 * opens the shop. Disposing the module hands an unfinished wish back to the pool.
 */
using System;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Modules.Upgrades;
using GalsaNia.Quatatia.Modules.Visitors.Mood;
using GalsaNia.Quatatia.Modules.Visitors.Scripts;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Commands;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Visitors.Purchase
{
    public class VisitorPurchaseModule : IGameEntityModule, ISimulationListener, IDisposable, IPinActionHandler, IMoodChangedListener
    {
        /// <summary>
        /// Both bubble configs are reused, with icon and lifetime changed before each show;
        /// CommitPinAction tells them apart by reference, since they share one id.
        /// </summary>
        private readonly PinConfig PURCHASE_BUBBLE = new PinConfig("purchase_bubble", PinBaseType.SpeechBubble, float.PositiveInfinity) { RemoveOnClick = false, OffsetY = 180, Depth = 3 };
        private readonly PinConfig PURCHASED_BUBBLE = new PinConfig("purchase_bubble", PinBaseType.SpeechBubbleGreen, float.PositiveInfinity) { RemoveOnClick = false, OffsetY = 180, Depth = 3 };

        private const int EXPIRATION_STEPS = 10;

        public VisitorPurchaseModule(VisitorData visitorData, PinModule pinModule, IVisitorPurchaseManager purchaseManager, IMessageBus messageBus, VisitorMoodModule moodModule)
        {
            _visitorData = visitorData;
            _pinModule = pinModule;
            _purchaseManager = purchaseManager;
            _messageBus = messageBus;
            _moodModule = moodModule;
        }

        public GameEntity Owner { get; set; }

        public VisitorData VisitorData { get { return _visitorData; } }

        /// <summary>
        /// Hides a wish the manager has already disposed, even before UpdateSimulation clears it.
        /// </summary>
        public IVisitorPurchase GetCurrentPurchase()
        {
            return _currentPurchase == null || _currentPurchase.Dispose? null : _currentPurchase;
        }

        #region Simulation

        public void AdvanceSimulation(ParkState state)
        {
        }

        /// <summary>
        /// Either handles the end of the current wish or, when there is none, makes at most one
        /// claim per Happy signal.
        /// </summary>
        public void UpdateSimulation()
        {
            if (_currentPurchase != null)
            {
                if (_currentPurchase.Dispose)
                {
                    // Both paths keep the type in _lastPurchaseType, which the popup text in
                    // CommitPinAction reads after the wish is cleared.
                    if (_currentPurchase.Purchased)
                    {
                        PURCHASED_BUBBLE.IconName = "icon_store_type_" + _currentPurchase.PurchaseType.ToString().ToLower();
                        // A lifetime of 3 replaces the infinite value from the constructor, so the
                        // bubble disappears after three seconds.
                        PURCHASED_BUBBLE.LifeTime = 3f;
                        _lastPurchaseType = _currentPurchase.PurchaseType;
                        _currentPurchase = null;

                        _pinModule.ShowPin(PURCHASED_BUBBLE);
                    }
                    else
                    {
                        PURCHASE_BUBBLE.IconName = "icon_store_type_" + _currentPurchase.PurchaseType.ToString().ToLower();
                        PURCHASE_BUBBLE.LifeTime = 3f;
                        _lastPurchaseType = _currentPurchase.PurchaseType;
                        _currentPurchase = null;

                        _pinModule.ShowPin(PURCHASE_BUBBLE);
                    }
                }
            }
            else if (_checkForPurchase)
            {
                // The flag is cleared before asking, so a null result waits for the next Happy
                // mood change.
                _checkForPurchase = false;
                _currentPurchase = _purchaseManager.AssignPurchaseWish(_visitorData);
            }
        }
        
        /// <summary>
        /// Expects a current wish. The expiry command runs, and the visitor becomes Unhappy for a
        /// store reason, only while that type still holds 100 or more.
        /// </summary>
        public void ExpirePurchase()
        {
            if (_purchaseManager.GetPurchaseValue(_currentPurchase.PurchaseType) >= 100)
            {
                var command = new PurchaseExpiredCommand(_currentPurchase, _visitorData, _purchaseManager);
                command.Execute();
                
                if(_moodModule != null)
                    _moodModule.ChangeMood(MoodType.Unhappy, MoodReason.Store);
            }
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {
            // Only a held wish is unassigned; it stays in the manager's pool for other visitors.
            if (_currentPurchase != null)
            {
                _purchaseManager.UnassignPurchaseWish(_visitorData);
                _currentPurchase = null;
                _checkForPurchase = false;
            }
        }

        #endregion

        #region PinActionHandler

        public void CommitPinAction(PinConfig pinConfig)
        {
            // Popup text comes from _lastPurchaseType, set when the bubble was shown.
            if (pinConfig == PURCHASE_BUBBLE)
            {
                _messageBus.Publish<ShowPopupMessage>(new ShowTextMessage(
                     this, Loca.Get("hint_purchase_" + _lastPurchaseType.ToString().ToLower() + "_text"),
                     Loca.Get("popup_need_general_title"), PURCHASE_BUBBLE.IconName,
                     new[] { new NotificationButton(Loca.Get("button_to_shop"),
                                               OnOpenShop, NotificationButtonType.Standard) }));
            }
            else if (pinConfig == PURCHASED_BUBBLE)
            {
                _messageBus.Publish<ShowPopupMessage>(new ShowTextMessage(
                      this, Loca.Get("hint_purchased_" + _lastPurchaseType.ToString().ToLower() + "_text"),
                      Loca.Get("popup_need_fulfilled_general_title"), PURCHASED_BUBBLE.IconName,
                      new[] { new NotificationButton(Loca.Get("alert_button_ok"), null, NotificationButtonType.Standard) }));
            }
        }

        private void OnOpenShop(INotification notification)
        {
            // Opens the shop window on the shop category.
            _messageBus.Publish(
                new Navigate(this, typeof(Modules.Shop.Scripts.ShopWindow), NavigateAction.Show,
                             WindowMode.None, new Modules.Shop.Scripts.ShopWindowAction(new[]{Shop.ShopCategory.Shop}),
                             true, true, true));
        }

        #endregion

        #region IMoodChangedListener

        public void MoodChanged(MoodType newMood, bool visualized)
        {
            // Changes are ignored while a wish is held or when the change isn't visualized; only
            // Happy sets the flag, and other moods leave it as it is.
            if (_currentPurchase != null || !visualized) return;

            switch(newMood)
            {
                case MoodType.Happy:
                    _checkForPurchase = true;
                    break;
            }
        }

        #endregion

        private IVisitorPurchaseManager _purchaseManager;
        private IVisitorPurchase _currentPurchase;
        private VisitorData _visitorData;
        private PinModule _pinModule;
        private IMessageBus _messageBus;
        private bool _checkForPurchase;
        private VisitorMoodModule _moodModule;
        private StoreType _lastPurchaseType;
    }
}
