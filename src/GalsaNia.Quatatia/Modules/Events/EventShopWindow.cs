/*
 * Shows an event's shop items in a swipe list and turns a tap on an item into a confirmed
 * purchase. OnAwake builds the content provider, registerServices fetches the payment manager, and
 * Init reads the shop items from the window action's event template and hands them to the provider
 * and the list. Items reach the list only once Init has run. Each row's EventShopItemViewModel
 * reaches BuyEventShopItem by message. That method wraps the item and the template in a request,
 * shows a confirmation popup, and passes the request to the payment manager from the popup's
 * callback.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Events.Commands;
using GalsaNia.Quatatia.Modules.Events.Scripts;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Events
{
    public class EventShopWindow : BaseWindow<EventShopWindowAction>
    {
        public SwipeListConfig EventShopItemSwipeList;
        private SwipeListContentProvider<EventShopItemViewModel, VOEventShopItem> _eventShopItemsContentProvider;

        private IEnumerable<VOEventShopItem> _shopItems;

	    private IPaymentManager _paymentManager;


        public override void OnAwake()
        {
            base.OnAwake();

            // The null check stops the provider and its delegates from being rebuilt if OnAwake
            // runs again on the same window.
            if (_eventShopItemsContentProvider == null)
            {
                _eventShopItemsContentProvider = new SwipeListContentProvider<EventShopItemViewModel, VOEventShopItem>(EventShopItemSwipeList)
                {
                    UpdateDelegate = UpdateEventShopItem,
                    ResetDelegate = ResetEventShopItem
                };
            }
        }

        /// <summary>
        /// Clearing the item makes the row's view model hide its game object, so a recycled row
        /// shows nothing stale.
        /// </summary>
        private void ResetEventShopItem(EventShopItemViewModel comp, int index)
        {
            comp.EventShopItem = null;
        }

        private void UpdateEventShopItem(EventShopItemViewModel comp, VOEventShopItem data, int index)
        {
            comp.EventShopItem = data;
        }

        public void BuyEventShopItem(VOEventShopItem shopItem)
        {
            var request = new BuyEventShopItemRequest(_windowAction.EventTemplate, shopItem);
            // The popup text uses the item's localized title, looked up under the item id with
            // "_title" appended.
            request.ShowConfirmationPopup(Loca.Get("popup_buy_event_shop_item_title"), Loca.Get("popup_buy_event_shop_item_content", "itemName", Loca.Get((string)shopItem.Id + "_title")),
                (INotification ignored) =>
                {
                    _paymentManager.ExecuteRequest(request);
                }, "sale_a", null, "alert_button_yes");
        }

        protected override void registerServices()
        {
            base.registerServices();

            _paymentManager = _serviceLocator.GetService<IPaymentManager>();
        }
	    
	    protected override void Init()
        {
            base.Init();

            // Init needs OnAwake to have created the provider already, and it needs _windowAction
            // to carry its event template.
            _shopItems = _windowAction.EventTemplate.ShopItems;
            _eventShopItemsContentProvider.UpdateData(_shopItems);
            EventShopItemSwipeList.UpdateDataProvider(_eventShopItemsContentProvider);
        }
    }
}
