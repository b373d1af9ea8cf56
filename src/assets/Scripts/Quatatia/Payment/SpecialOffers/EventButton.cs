/*
 * A HUD button for the first of the user's current events. It stays hidden until an events-changed
 * message arrives with at least one event. It then looks up that event's template, shows its icon
 * and starts a one-second timer. The timer hides the button once the remove date passes and, for
 * events that are not currency collections, shows the time left. For currency-collection events
 * the same label shows the event-currency balance instead. Clicking opens the event's popup
 * through its wizard.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Events;
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using GalsaNia.Quatatia.Payment.Messages;
using GalsaNia.Quatatia.Services;
using System.Linq;
using Assets.Quatatia.Modules.Events.Messages;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace GalsaNia.Quatatia.Payment.SpecialOffers
{
    public class EventButton : MonoBehaviour
    {
        public static EventButton Instance;
        public Text TimeLabel;
        public Image Icon;

        private IEventManager _eventManager;
        private IMessageBus _bus;
        private IEventTemplate _template;
        private MessageSubscriptionToken _token;

        /// <summary>
        /// Read on every access, so it follows the icon's current position.
        /// </summary>
        public Vector3 EVENT_DROP_LOCATION => Icon.transform.position;

        void Awake()
        {
            Instance = this;
            TimeLabel.text = "0";
            _eventManager = ServiceLocator.Instance.GetService<IEventManager>();
            _bus = ServiceLocator.Instance.GetService<IMessageBus>();
            _bus.Subscribe<EventsChangedMessage>(OnEventsChanged);
            _bus.Subscribe<CurrencyChangedMessage>(OnBalanceChanged);
            gameObject.SetActive(false);
        }

        private void OnEventsChanged(EventsChangedMessage obj)
        {
            // Cancels any running timer so repeated messages don't stack repeating calls.
            CancelInvoke("OnTimerTick");
            if(_eventManager != null && _eventManager.CurrentEvents != null && _eventManager.CurrentEvents.Count > 0)
            {
                // Only the first current event is used. If the list is empty, the timer stays
                // cancelled and visibility is left unchanged.
                IUserEvent evt = _eventManager.CurrentEvents.First();
                _template = _eventManager.GetEventTemplate(evt.EventId);
                gameObject.SetActive(true);
                // The first tick runs immediately, then once per second.
                InvokeRepeating("OnTimerTick", 0, 1);
                Icon.sprite = _template.GetIcon();
            }
        }

        private void OnBalanceChanged(CurrencyChangedMessage obj)
        {
            if(obj.Currency == Currency.Event)
            {
                // Shares `TimeLabel` with the countdown. This text persists only for
                // currency-collection events, because the timer overwrites it for the others.
                TimeLabel.text = StringUtils.FormatNumber(obj.To);
            }
        }

        private void OnTimerTick()
        {
            // Hides the button once the remove date has passed. The timer is then cancelled in
            // `OnDisable`.
            if (_template.RemoveDate.isPast())
            {
                gameObject.SetActive(false);
            }
            if(!(_template is ICurrencyCollectionEvent))
            {
                long seconds = _template.RemoveDate.GetRemainingSeconds();
                TimeLabel.text = DateUtils.timeSpanString(seconds);
            }
        }

        public void ShowEventInfo()
        {
            IEventWizard wizard = _eventManager.GetEventWizard(_template);
            wizard.OpenEventPopup();
        }

        /// <summary>
        /// Stops the repeating timer when the component is disabled.
        /// </summary>
        void OnDisable()
        {
            CancelInvoke("OnTimerTick");
            if(_token != null)
            {
                _token.Dispose();
                _token = null;
            }
        }
    }
}
