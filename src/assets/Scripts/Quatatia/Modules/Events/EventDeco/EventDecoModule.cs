/*
 * A park entity module that drives a decoration's event-currency cycle from one shared value,
 * `_dataProvider.Data.EventCurrencyDropTime`. A null value means nothing is charged, so the charge
 * pin and button are offered while the related event is active. A future value shows a timer pin.
 * A past value shows the collect pin. Charging goes through a confirmed payment request.
 * Collecting runs a command and can be started from the collect pin, the context menu or by
 * dragging a `CollectEventDecoCommand` onto the entity. Pin state is refreshed only on simulation
 * updates once the owner entity is Completed.
 */
using System.Collections.Generic;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Decoration;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Events
{
    public class EventDecoModule : IGameEntityModule, ISimulationListener, IContextMenuButtonProvider, IPinActionHandler, IEntityDragOverHandler
    {
        private IEventManager _eventManager;
        private DecorationDataProvider _dataProvider;
        private PinModule _pinModule;
        private IPaymentManager _paymentManager;
        private IUserEvent _relatedEvent;
        /// <summary>
        /// The three pin configs are compared by reference in `CommitPinAction`, so they must stay
        /// the same instances for the module's lifetime.
        /// </summary>
        private readonly PinConfig CHARGE_PIN = new PinConfig("charge_event_deco", PinBaseType.RedPin)
        {
            OffsetY = 150,
            Depth = 1
        };

        private readonly PinConfig COLLECT_PIN = new PinConfig("collect_event_deco", PinBaseType.ColletEventDecoPin)
        {
            OffsetY = 150,
            Depth = 1,
            ClickSound = "soccerball_pickup"
        };

        /// <summary>
        /// The timer pin stays visible when clicked. `UpdatePins` sets its `Data` to the drop time
        /// before each show.
        /// </summary>
        private readonly PinConfig COLLECT_TIMER_PIN = new PinConfig("collect_event_deco_timer", PinBaseType.TimerPin)
        {
            OffsetY = 0,
            RemoveOnClick = false,
            IsBurstPin = false,
            Depth = -1
        };
        

        public EventDecoModule(IEventManager eventManager, IPaymentManager paymentManager, DecorationDataProvider dataProvider, PinModule pinModule, IUserEvent relatedEvent)
        {
            _eventManager = eventManager;
            _dataProvider = dataProvider;
            _pinModule = pinModule;
            _paymentManager = paymentManager;
            _relatedEvent = relatedEvent;
            // Requires the related event's template to implement `ICurrencyCollectionEvent`.
            // Otherwise the `as` cast yields null and reading `CurrencyIcon` throws here.
            COLLECT_PIN.IconName = (_relatedEvent.Template as ICurrencyCollectionEvent).CurrencyIcon;
            
        }
        public GameEntity Owner { get; set; }
        public IUserEvent RelatedEvent
        {
            get { return _relatedEvent; }
        }

        public void AdvanceSimulation(ParkState state)
        {
        }

        public void UpdateSimulation()
        {
            // Until the owner reaches Completed, pins are left exactly as they were.
            if (Owner.CurrentState != GameEntityState.Completed)
                return;

            UpdatePins();
        }

        private void UpdatePins()
        {
            // Picks one of three states. Drop time set and past shows collect. Drop time set and
            // future shows the timer. No drop time shows the charge pin, and only while the event
            // is active.
            if (_dataProvider.Data.EventCurrencyDropTime != null)
            {
                if (_dataProvider.Data.EventCurrencyDropTime.isPast())
                {
                    _pinModule.ShowPin(COLLECT_PIN);
                    _pinModule.HidePin(COLLECT_TIMER_PIN);
                }
                else
                {
                    // The drop time is reassigned on every update so the timer pin counts down to
                    // the current value.
                    COLLECT_TIMER_PIN.Data = _dataProvider.Data.EventCurrencyDropTime;
                    _pinModule.ShowPin(COLLECT_TIMER_PIN);
                    _pinModule.HidePin(COLLECT_PIN);
                }
            }
            else
            {
                _pinModule.HidePin(COLLECT_TIMER_PIN);
                _pinModule.HidePin(COLLECT_PIN);
                if (_relatedEvent.Active)
                {
                    _pinModule.ShowPin(CHARGE_PIN);
                }
                else
                {
                    _pinModule.HidePin(CHARGE_PIN);
                }
            }
            

            
        }

        private void Charge()
        {
            // The same guard as the charge button, repeated because the charge pin can also reach
            // this method.
            if (_relatedEvent.Active && _dataProvider.Data.EventCurrencyDropTime == null)
            {
                ChargeEventDecoRequest request = new ChargeEventDecoRequest(_dataProvider);
                // Payment runs only from the confirmation callback, and the charge pin is hidden
                // at that point rather than waiting for the next pin update.
                request.ShowConfirmationPopup(Loca.Get("popup_charge_event_deco_title"), Loca.Get("popup_charge_event_deco_content"), (INotification _) =>
                {
                    _paymentManager.ExecuteRequest(request);
                    _pinModule.HidePin(CHARGE_PIN);
                }, "icon_fast_forward");
            }
        }

        private void CollectDrop()
        {
            if (_dataProvider.Data.EventCurrencyDropTime != null && _dataProvider.Data.EventCurrencyDropTime.isPast())
            {
                // `UpdatePins` runs right after the command so the pins reflect the collection
                // without waiting for the next simulation update.
                CollectEventDecoCommand cmd = new CollectEventDecoCommand(_dataProvider);
                cmd.Execute();
                UpdatePins();
            }
        }

        public IEnumerable<ContextMenuButtonConfig> GetButtonConfig()
        {
            
            // Yields at most one button. Charge appears only when the event is active and nothing
            // is pending. Collect appears whenever a drop time exists, even one still in the
            // future. Clicking it early does nothing, because `CollectDrop` re-checks `isPast`.
            if (_relatedEvent.Active && _dataProvider.Data.EventCurrencyDropTime == null)
            {
                ContextMenuButtonConfig chargeButtonConfig = new ContextMenuButtonConfig();
                chargeButtonConfig.Icon = "icon_fast_forward";
                chargeButtonConfig.CloseOnClick = true;
                chargeButtonConfig.ClickDelegate = delegate (ContextMenuButton btn)
                {
                    Charge();
                };
                chargeButtonConfig.Priority = -1;

                yield return chargeButtonConfig;
            }
            else if (_dataProvider.Data.EventCurrencyDropTime != null)
            {
                ContextMenuButtonConfig collectButtonConfig = new ContextMenuButtonConfig();
                collectButtonConfig.Icon = (_relatedEvent.Template as ICurrencyCollectionEvent).CurrencyIcon;
                collectButtonConfig.CloseOnClick = true;
                collectButtonConfig.ClickDelegate = delegate (ContextMenuButton btn)
                {
                    CollectDrop();
                };
                collectButtonConfig.Priority = 5;
                // Shows the countdown to the drop time on the collect button.
                collectButtonConfig.RemainingSeconds = _dataProvider.Data.EventCurrencyDropTime.GetRemainingSeconds();
                
                yield return collectButtonConfig;
            }
            

            yield break;
        }

        /// <summary>
        /// Only this module's own pin instances match. Any other config is ignored.
        /// </summary>
        public void CommitPinAction(PinConfig pinConfig)
        {
            if (pinConfig == COLLECT_PIN)
            {
                if (_dataProvider.Data.EventCurrencyDropTime.isPast())
                    CollectDrop();
            }
            if (pinConfig == CHARGE_PIN)
                Charge();
        }

        /// <summary>
        /// Any dragged object that is not a `CollectEventDecoCommand`, including null, is ignored.
        /// </summary>
        public void HandleDragOver(object draggedObject)
        {
            if (draggedObject != null && draggedObject is CollectEventDecoCommand)
            {
                CollectDrop();
            }
        }
    }

}
