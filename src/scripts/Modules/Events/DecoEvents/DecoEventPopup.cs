/*
 * Popup for a decoration event. DecoEventWindowAction carries the user event to DecoEventWindow,
 * whose Init fills the texts and currency icon from the DecoEvent template, starts a one-second
 * timer and feeds the reward list. The timer closes the window when time runs out. Clicking a
 * reward buys it through the shop if its buy limit allows, then refreshes the balance and the
 * list. The navigation methods open the general shop on its event category or the event shop
 * window.
 */
using System.Linq;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Decoration;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Modules.Shop.Scripts;
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Events {
	public class DecoEventWindowAction : BaseWindowAction {
		public IUserEvent CurrentEvent { get; private set; }

		public DecoEventWindowAction(IUserEvent currentEvent) {
			CurrentEvent = currentEvent;
		}
	}

	public class DecoEventWindow : BaseWindow<DecoEventWindowAction> {
		public Text Title;
		public Text Description;
		public Image CurrencyIcon;
		public Text CurrencyAmount;
		public Text TimerText;
		public Button ShopButton;

		public SwipeListConfig RewardListConfig;
		private SwipeListContentProvider<EventRewardViewModel, VOEventRewardTemplate> _rewardListProvider;
		private IShopManager _shop;
		private IEventManager _eventManager;
		private DecoEvent _decoEvent;
		private IBalanceProvider _balance;
		private EpochTime _time;

		protected override void registerServices() {
			base.registerServices();

			_shop = _serviceLocator.GetService<IShopManager>();
			_eventManager = _serviceLocator.GetService<IEventManager>();
			_balance = _serviceLocator.GetService<IBalanceProvider>();
		}

		protected override void Init() {
			base.Init();
			IUserEvent currentEvent = _windowAction.CurrentEvent;
			_decoEvent = currentEvent.Template as DecoEvent;
			Title.text = Loca.Get(_decoEvent.Id + "_name");
			// While the event is active, the window shows the normal description and counts down
			// to EndDate; once inactive, it shows the redeem text and counts down to RemoveDate.
			Description.text = currentEvent.Active ? Loca.Get(_decoEvent.Id + "_desc") : Loca.Get(_decoEvent.Id + "_redeem_desc");
			CurrencyIcon.sprite = IconUtils.GetIcon(_decoEvent.CurrencyIcon);
			_time = currentEvent.Active ? _decoEvent.EndDate : _decoEvent.RemoveDate;
			StartTimer(1f);

			// The list provider is created once and reused on later Init calls; Refresh then
			// pushes new data into it.
			if (_rewardListProvider == null) {
				_rewardListProvider = new SwipeListContentProvider<EventRewardViewModel, VOEventRewardTemplate>(RewardListConfig) {
					UpdateDelegate = UpdateShopItem,
					ResetDelegate = ResetShopItem
				};
			}
			
            Refresh();
		}

		private void Refresh() {
            CurrencyAmount.text = StringUtils.FormatNumber(_balance.GetBalance(Currency.Event));
			// Rewards are listed from highest to lowest price.
			_rewardListProvider.UpdateData(_decoEvent.Rewards.OrderByDescending(e => e.Price));
			RewardListConfig.UpdateDataProvider(_rewardListProvider);
		}

		protected override void OnTimerTick() {
			base.OnTimerTick();

			long secondsLeft = _time.GetRemainingSeconds();

			// When the countdown reaches zero, the window closes itself instead of showing a
			// non-positive time.
			if (secondsLeft <= 0) {
				OnCloseClicked();
				return;
			}

			TimerText.text = DateUtils.timeSpanString(secondsLeft, false);
		}

		private void ResetShopItem(EventRewardViewModel comp, int index) {
			comp.Reward = null;
			comp.Refresh(_decoEvent, 0, 0);
		}

		private void UpdateShopItem(EventRewardViewModel comp, VOEventRewardTemplate data, int index) {
			comp.Reward = data;
			// Each listed reward needs an entry in the event manager's EventShop or First throws;
			// that entry's BuyAmount and the current event balance are passed to the row.
			comp.Refresh(_decoEvent, _balance.GetBalance(Currency.Event), _eventManager.EventShop.First(e => (MongoId)e.RewardId == data.Id).BuyAmount);
		}

		public void RewardClicked(EventRewardViewModel reward) {
			// Clicking a reward that has no EventShop entry does nothing.
			VOEventReward eventReward = _eventManager.EventShop.FirstOrDefault(e => (MongoId)e.RewardId == reward.Reward.Id);
			if (eventReward != null) {
			    // Buying is allowed only while the bought count is below the limit; for example,
			    // with BuyLimit 3 and BuyAmount 3 the limit popup is shown instead.
			    if ((long)eventReward.BuyAmount < reward.Reward.BuyLimit) {
			        _shop.BuyItem(reward.Reward, 1, onBuyHandled: (bool bought) => {
			            if (bought) {
			                // Effects and the refresh happen only when the shop reports a
			                // purchase; each of the reward's actions plays its effect at the
			                // clicked row's screen position.
			                foreach (IVisualizableAction action in reward.Reward.Actions) {
			                    action.PlayExecuteEffect(WorldGUIUtils.ScaledToScreen(reward.transform.position, "UI_Ingame"));
			                }
			                Refresh();
			            }
			        });
			    } else {
			        _bus.Publish((ShowPopupMessage)new ShowTextMessage(this, Loca.Get("popup_event_buy_limit_reached_text"), Loca.Get("popup_buy_limit_reached_title"), "icon_attention"));
			    }
			}
		}

		public void GotoShopClicked() {
			ShopWindowAction data = new ShopWindowAction(new ShopCategory[] { ShopCategory.Event });
			_bus.Publish(new Navigate(this, typeof(ShopWindow), NavigateAction.Show, WindowMode.ShowBalance | WindowMode.ShowAdvisor, data, true, true));
		}

		public void ShowCurrencyShop() {
			_bus.Publish(new Navigate(this, typeof(EventShopWindow), NavigateAction.Show, WindowMode.ShowOverlay | WindowMode.ShowBalance, new Events.Scripts.EventShopWindowAction(_decoEvent), true, true));
		}
	}
}
