/*
 * Popup that lets the player pick one product from a friend gift selection, plus the data object
 * that opens it. ProcessData stores the selection and creates the list provider once, and Init
 * then fills the cards and shows the reroll price, so ProcessData must run before Init.
 * RefreshProducts empties the list and starts one coroutine per product id. The coroutines add
 * cards at staggered delays, so the cards appear one after another. ProductSelected sends the
 * choice once per opening, guarded by _closing. RerollGifts pays through a payment request and
 * refreshes the cards only when that request succeeds. Two data objects count as equal when they
 * share a selection id and level.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Friends.FriendGifts {
    public class ChooseFriendGiftNotification : AbstractNotification<ChooseFriendGiftNotificationData> {

        public PriceDisplayConfig RerollPrice;
        public ListConfig SelectionListConfig;

        private ListProvider<FriendGift, FriendGiftViewModel> _selectionlistProvider;
        private IProductManager _productManager;
        private VOFriendGiftSelection _selection;
        /// <summary>
        /// Guard so repeated selections while the popup closes send the choice only once. Init
        /// resets it for each showing.
        /// </summary>
        private bool _closing;

        private IPaymentManager _paymentManager;
        /// <summary>
        /// Created in Init. RefreshProducts stops these coroutines before starting new ones.
        /// </summary>
        private List<Coroutine> runningCoroutines;
        private IFriendGiftsManager _friendGiftsManager;

        public ChooseFriendGiftNotification() {
            
        }

        /// <summary>
        /// Close runs on every call, but ChooseFriendGift runs only on the first.
        /// </summary>
        public void ProductSelected(FriendGiftViewModel vm) {
            if( !_closing ) {
                _closing = true;

                _friendGiftsManager.ChooseFriendGift( _selection, (string)vm.Gift.Product.Id );
            }

            Close();
        }
        
        /// <summary>
        /// The price is looked up again on each reroll. RefreshProducts runs only when
        /// ExecuteRequest returns true.
        /// </summary>
        public void RerollGifts() {
            IPrice price = _paymentManager.GetBuyOption( "reroll_friend_gifts" );
            RerollFriendGiftsRequest request = new RerollFriendGiftsRequest( _selection, price, 1 );
            
            if( _paymentManager.ExecuteRequest( request ) ) {
                RefreshProducts();
            }
        }

        protected override void registerServices () {
            base.registerServices ();
            _productManager = _serviceLocator.GetService<IProductManager>();
            _paymentManager = _serviceLocator.GetService<IPaymentManager>();
            _friendGiftsManager = _serviceLocator.GetService<IFriendsManager>().Gifts;
        }

        /// <summary>
        /// The provider is built on first data and reused. Its UpdateDelegate binds each FriendGift
        /// to its view model through UpdateCard.
        /// </summary>
        protected override void ProcessData( ChooseFriendGiftNotificationData data ) {
            if( _selectionlistProvider == null ) {
                _selectionlistProvider = new ListProvider<FriendGift, FriendGiftViewModel>( SelectionListConfig ) { UpdateDelegate = UpdateCard };
            }

            _selection = data.Selection;
        }

        /// <summary>
        /// RefreshProducts needs _selectionlistProvider and _selection, which ProcessData sets.
        /// </summary>
        protected override void Init () {
            base.Init();

            runningCoroutines = new List<Coroutine>();
            _closing = false;
                        
            RefreshProducts();

            IPrice rerollPrice = _paymentManager.GetBuyOption( "reroll_friend_gifts" );

            RerollPrice.Price = rerollPrice;
        }

        private void RefreshProducts() {
            // The first card appears after 0.3 s and each next one 0.25 s later. For three
            // products, the delays are 0.3, 0.55 and 0.8 seconds.
            float time = 0.3f;
            List<FriendGift> cards = new List<FriendGift>();

            // Shows an empty list at once. The same list object is handed to every coroutine, and
            // they fill it in over time.
            _selectionlistProvider.UpdateData( cards );

            // Stops adds still pending from an earlier refresh. Without this, they would push
            // their old list back into the provider.
            if( runningCoroutines != null ) {
                foreach( var coroutine in runningCoroutines ) {
                    StopCoroutine( coroutine );
                }
            }

            foreach( var item in _selection.ProductIds ) {
                runningCoroutines.Add(StartCoroutine( DelayedProductAdd( time, item, cards ) ));
                
                time += 0.25f;
            }
        }

        /// <summary>
        /// WaitForSecondsRealtime ignores the time scale. After each add, the whole shared list is
        /// sent to the provider again.
        /// </summary>
        private System.Collections.IEnumerator DelayedProductAdd( float delay, string productId, List<FriendGift> gifts ) {
            yield return new WaitForSecondsRealtime( delay );
            
            gifts.Add(new FriendGift()
            {
                Product = _productManager.GetTemplate(productId)
            });

            _selectionlistProvider.UpdateData( gifts );
        }

        private void UpdateCard(FriendGiftViewModel comp, FriendGift data) {
            comp.Gift = data;
        }

    }

    public class ChooseFriendGiftNotificationData : BaseNotificationData {

        public override PopupPriority Priority {
            get {
                return PopupPriority.PRIORITY_NORMAL;
            }
        }
        
        public override WindowMode WindowMode { get { return WindowMode.ShowOverlay; } }
        
        public VOFriendGiftSelection Selection { get; set; }
        
        /// <summary>
        /// The base comparison must pass first. A null Selection on either side, or a non-matching
        /// type, makes the objects unequal.
        /// </summary>
        public override bool Equals(INotificationData other) {
            if(!base.Equals(other)) {
                return false;
            }

            ChooseFriendGiftNotificationData otherCasted = other as ChooseFriendGiftNotificationData;

            if(otherCasted == null) {
                return false;
            }

            if(Selection != null && otherCasted.Selection != null && Selection.Id == (string)otherCasted.Selection.Id && Selection.Level == otherCasted.Selection.Level) {
                return true;
            }

            return false;
        }

    }
}
