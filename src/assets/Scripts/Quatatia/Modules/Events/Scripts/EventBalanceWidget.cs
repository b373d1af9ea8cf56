/*
 * A HUD widget showing the event-currency balance. It starts hidden and appears when an
 * events-changed message contains an event whose template is a currency-collection event, taking
 * that event's currency icon. Event-currency changes animate the label through iTween, which calls
 * `OnUpdateCurrency` by name with each intermediate value. Its button opens the event shop for the
 * first currency-collection event.
 */
using GalsaNia.Core.Service;
using GalsaNia.Core.Messages;
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Quatatia.Payment.Messages;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Modules.Events;
using Assets.Quatatia.Modules.Events.Messages;
using GalsaNia.Quatatia.Helper;

namespace GalsaNia.Quatatia.Modules.Events.Scripts
{

    public class EventBalanceWidget : MonoBehaviour
    {

        public Text CurrencyEvent;
        public Image CurrencyImage;

        /// <summary>
        /// Set in `Awake`, so the last widget to wake is the one referenced.
        /// </summary>
        public static EventBalanceWidget Instance;

        private IMessageBus _eventBus;

       
        private IEventManager _eventManager;

        private void Awake()
        {
            Instance = this;
            IServiceLocator sl = ServiceLocator.Instance;
            _eventBus = sl.GetService<IMessageBus>();
            _eventBus.Subscribe<EventsChangedMessage>(OnEventsChanged);
            _eventBus.Subscribe<CurrencyChangedMessage>(OnBalanceChanged);
            _eventManager = sl.GetService<IEventManager>();
            // The subscriptions are made before hiding, so the widget can later be shown by
            // `OnEventsChanged`.
            gameObject.SetActive(false);
            CurrencyEvent.text = "0";
            
        }

        public void BuyBalance()
        {
            // Only the first currency-collection event opens the shop. Without one, nothing
            // happens.
            foreach(IUserEvent userEvent in _eventManager.CurrentEvents)
            {
                if(userEvent.Template as ICurrencyCollectionEvent != null)
                {
                    _eventBus.Publish(new Navigate(this, typeof(EventShopWindow), NavigateAction.Show, WindowMode.ShowOverlay | WindowMode.ShowBalance, new EventShopWindowAction(userEvent.Template), animate: true, hideRightContainer: true, cancellable: true));
                    break;
                }
            }
        }

        private void OnEventsChanged(EventsChangedMessage obj)
        {
            foreach (IUserEvent e in obj.EventManager.CurrentEvents)
            {
                ICurrencyCollectionEvent collectionEvent = e.Template as ICurrencyCollectionEvent;
                if (collectionEvent != null)
                {
                    CurrencyImage.sprite = IconUtils.GetIcon(collectionEvent.CurrencyIcon);
                    _eventBus.Subscribe<CurrencyChangedMessage>(OnBalanceChanged);
                    gameObject.SetActive(true);
                    break;
                }
            }
        }
        private void OnBalanceChanged(CurrencyChangedMessage changedBalance)
        {
            // Only the Event currency updates this label. Other currencies are ignored.
            if (changedBalance.Currency == Currency.Event)
            {
                UpdateText("OnUpdateCurrency", (int)changedBalance.From, (int)changedBalance.To);
            }
        }

        private void UpdateText(string update, int from, int to)
        {
            // iTween interpolates from `from` to `to` and calls the method named by `update` on
            // this GameObject for each step. Renaming `OnUpdateCurrency` breaks that link, because
            // it is found by name.
            iTween.ValueTo(this.gameObject, iTween.Hash("from", from, "to", to, "onupdate", update, "easetype", iTween.EaseType.easeInOutSine));

        }

        private void OnUpdateCurrency(int currentValue)
        {
            // Receives the tweened value and writes it formatted.
            CurrencyEvent.text = StringUtils.FormatNumber(currentValue);
        }
    }
}
