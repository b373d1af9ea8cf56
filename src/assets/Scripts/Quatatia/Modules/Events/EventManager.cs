/*
 * A service holding the event templates and the user's events. Templates arrive through a template
 * request. The user's events arrive with the user data message, where each one gets its template
 * attached and `EventsChangedMessage` is published. On every simulation tick, once the user has
 * reached the `event_min_level` constant, it activates templates whose window covers now and the
 * user doesn't yet have. It then deactivates ended events and removes events past their remove
 * date, through a wizard chosen by template type. Ticks and level-ups iterate both `_event` and
 * `_currentEvents`, so templates and user data must have been received first. It also serves the
 * rewards of currency-collection events to the shop.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Input;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Modules.Decoration;
using GalsaNia.Quatatia.Modules.Events.Commands;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Modules.Shop.Commands;
using GalsaNia.Quatatia.Modules.Templates;
using GalsaNia.Quatatia.Modules.Triggers;
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User.Level;
using GalsaNia.Quatatia.User.Messages;
using UnityEngine;
using Newtonsoft.Json;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Construction.Input;


namespace GalsaNia.Quatatia.Modules.Events
{
    public class EventManager : InitializableService, ITemplateRequester, IEventManager, IShopItemProvider
    {
        /// <summary>
        /// Builds a fresh wizard for one template type.
        /// </summary>
        private delegate IEventWizard WizardBuilder();

        private IEventTemplate[] _event;
        private List<IUserEvent> _currentEvents;
        private IUserLevelProvider _user;
        private IGameConstants _constants;
        /// <summary>
        /// Removals are collected here during the tick's foreach and applied afterwards, since the
        /// list cannot change while it is enumerated. The list is cleared after each use.
        /// </summary>
        private readonly List<IUserEvent> _toRemove = new List<IUserEvent>();
        /// <summary>
        /// Keyed by the exact runtime type of a template. A template of any other type, including a
        /// subclass, makes `GetEventWizard` throw `KeyNotFoundException`.
        /// </summary>
        private Dictionary<System.Type, WizardBuilder> _eventWizards = new Dictionary<System.Type, WizardBuilder>
        {
            {typeof(DecoEvent), ()=>ServiceLocator.Instance.BuildInstance<DecoEventWizard>()},
            {typeof(CashbackEvent), ()=>ServiceLocator.Instance.BuildInstance<CashbackEventWizard>()}
        };

        public EventManager(IMessageBus messageBus, IUserLevelProvider user, IGameConstants constants) : base(messageBus)
        {
            _user = user;
            _constants = constants;
        }

        public IEnumerable<IEventTemplate> Templates=>_event;
        public List<IUserEvent> CurrentEvents {
            get { return _currentEvents; }
        }

        public List<VOEventReward> EventShop { get; private set; }

        public IEventTemplate GetEventTemplate(MongoId templateId)
        {
            // Compares against the id cast to string and returns null when no template matches.
            return _event.FirstOrDefault(each => each.Id == (string)templateId);
        }

        public IEventWizard GetEventWizard(IEventTemplate template)
        {
            // Every call builds and configures a new wizard instance.
            IEventWizard api = _eventWizards[template.GetType()].Invoke();
            api.SetTemplate(template);
            return api;
        }

        public void AddNewEvent(IUserEvent userEvent)
        {
            // Appends without a duplicate check. `TryActivateEvent` avoids duplicates by checking
            // `GetUserEvent` first.
            _currentEvents.Add(userEvent);
        }

        public IEventTemplate GetEventTemplate(string id)
        {
            foreach (var eventTemplate in _event)
            {
                if (eventTemplate.Id == id)
                    return eventTemplate;
            }
            return null;
        }

        /// <summary>
        /// Returns the first user event whose `EventId` equals the given template id, or null.
        /// </summary>
        public IUserEvent GetUserEvent(string templateId)
        {
            foreach (var activeEvent in _currentEvents)
            {
                if (activeEvent.EventId == templateId)
                    return activeEvent;
            }
            return null;
        }

        protected override void InitializeSelf()
        {
            IsInitializedSelf = true;
            // Subscriptions are registered for cleanup. The shop provider registration is undone
            // in `DeInitializeSelf`.
            AddSubscribtionForCleanup(_bus.Subscribe<SimTickMessage>(OnSimTick));
            AddSubscribtionForCleanup(_bus.Subscribe<UserDataReceivedMessage>(OnUserReceived));
            AddSubscribtionForCleanup(_bus.Subscribe<LevelUp>(OnLevelUp));
            ServiceLocator.Instance.GetService<IShopManager>().RegisterShopItemProvider(this, ShopItemType.Event);
        }

        protected override void DeInitializeSelf()
        {
            ServiceLocator.Instance.GetService<IShopManager>().DeregisterShopItemProvider(this, ShopItemType.Event);
        }

        private void OnLevelUp(LevelUp obj)
        {
            // Reaching the minimum level activates eligible events immediately instead of waiting
            // for the next tick.
            if (obj.NewLevel.Level >= _constants.GetNumber("event_min_level"))
                TryActivateEvent();
        }

        private void OnUserReceived(UserDataReceivedMessage obj)
        {
            // Templates are attached before the list is replaced and the message is published, so
            // handlers reading `Template` see them. An id with no template gets null.
            if(obj.UserData.Events != null)
                foreach (var invent in obj.UserData.Events)
                {
                    invent.Template = GetEventTemplate(invent.EventId);
                }
            // A missing event list becomes an empty list so ticks can iterate it.
            _currentEvents = obj.UserData.Events == null ? new List<IUserEvent>() : obj.UserData.Events.Cast<IUserEvent>().ToList();
            _bus.Publish(new global::Assets.Quatatia.Modules.Events.Messages.EventsChangedMessage(this));
            UpdateEventSkin();
            EventShop = obj.UserData.EventShop ?? new List<VOEventReward>();
        }

        public void UpdateEventSkin()
        {
        }

        private void OnSimTick(SimTickMessage obj)
        {
            // Below the minimum level, no event is activated, deactivated or removed.
            if (_user.Level.Level < _constants.GetNumber("event_min_level"))
                return;
            TryActivateEvent();
            var now = EpochTime.NOW();
            foreach (var activeEvent in _currentEvents)
            {
                var eTempl = GetEventTemplate(activeEvent.EventId);
                if (eTempl == null)
                    continue;
                // An event whose end and remove dates have both passed is deactivated and removed
                // in the same tick. A still-active event is deactivated first.
                if (eTempl.EndDate <= now && activeEvent.Active)
                    DeactivateEvent(activeEvent, eTempl);
                if (eTempl.RemoveDate <= now) 
                {
                    RemoveEvent(eTempl);
                    _toRemove.Add(activeEvent);
                }
            }
            // Listeners are notified only when at least one event was removed this tick.
            if (_toRemove.Count > 0)
            {
                _currentEvents.RemoveAll(e => _toRemove.Contains(e));
                _toRemove.Clear();
                _bus.Publish(new global::Assets.Quatatia.Modules.Events.Messages.EventsChangedMessage(this));
            }
        }

        private void TryActivateEvent()
        {
            var now = EpochTime.NOW();
            foreach (var eventTemplate in _event)
            {
                // The start is inclusive and the end exclusive. With StartDate 100 and EndDate
                // 200, a time of 100 activates and 200 does not.
                if (eventTemplate.StartDate <= now && eventTemplate.EndDate > now && GetUserEvent(eventTemplate.Id) == null)
                    ActivateEvent(eventTemplate);
            }
        }

        private void ActivateEvent(IEventTemplate template)
        {
            ActivateEventCommand cmd = new ActivateEventCommand(template, this);
            cmd.Execute();
            UpdateEventSkin();
        }

        private void DeactivateEvent(IUserEvent userEvent, IEventTemplate template)
        {
            DeactivateEventCommand cmd = new DeactivateEventCommand(_bus, userEvent, template, this);
            cmd.Execute();
            UpdateEventSkin();
        }

        private void RemoveEvent(IEventTemplate template)
        {
            // Removal is delegated to the wizard for the template's type.
            IEventWizard removeApi = GetEventWizard(template);
            removeApi.RemoveEvent();
        }

        public ITemplateRequest GetRequest()
        {
            return new TemplateRequest<IEventTemplate[]>(OnTemplatesReceived, "events", "getEventTemplates");
        }

        private void OnTemplatesReceived(IEventTemplate[] result, bool loadedfromcache)
        {
            // Replaces the whole template array. Whether it came from cache is not used.
            _event = result;
        }

        /// <summary>
        /// A lazy iterator. Templates that are not `ICurrencyCollectionEvent` contribute no items.
        /// </summary>
        public IEnumerable<IShopItem> GetShopItems()
        {
            foreach (IEventTemplate template in Templates)
            {
                ICurrencyCollectionEvent collectionEvent = template as ICurrencyCollectionEvent;
                if(collectionEvent != null)
                    foreach(var reward in collectionEvent.Rewards)
                    {
                        yield return reward;
                    }
            }
        }

        public BuyItemCommand GetBuyCommand(IShopItem item, uint amount, IPrice modifiedPrice = null)
        {
            // The item must be a `VOEventRewardTemplate`. Any other shop item throws
            // `InvalidCastException`.
            return new BuyEventRewardCommand((VOEventRewardTemplate)item, amount, modifiedPrice);
        }

        public SellItemCommand GetSellCommand(IShopItem item, uint amount, MongoId userItemId = null)
        {
            throw new System.NotSupportedException();
        }

        public IBasePrice GetSellPrice(IShopItem item, MongoId userItemId = null)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Looks up how often the user bought this reward in the `EventShop` records, returning 0
        /// when there is no record.
        /// </summary>
        public int GetBuyAmount(IShopItem item)
        {
            foreach(VOEventReward eventReward in EventShop)
            {
                if ((MongoId)eventReward.RewardId == item.Id)
                    return (int)eventReward.BuyAmount;
            }
            return 0;
        }

        public EntityConstructionControl GetConstructionControle(IShopItem item, object draggedItem, bool buyItem)
        {
            throw new System.NotSupportedException();
        }

        public bool ToggleNew(IShopItem item, bool isNew)
        {
            // Event items never carry a new flag, so toggling always reports false.
            return false;
        }
    }

    /// <summary>
    /// Chooses the concrete template class from the JSON `type` field by appending it to the
    /// `GalsaNia.Quatatia.Modules.Events.` prefix. A name that resolves to no type gives null, and
    /// `CreateInstance` then throws.
    /// </summary>
    class EventConverter : JsonCreationConverter<IEventTemplate>
    {
        protected override IEventTemplate Create(System.Type objectType, Newtonsoft.Json.Linq.JObject jObject)
        {
            System.Type activationType = System.Type.GetType("GalsaNia.Quatatia.Modules.Events."+jObject["type"].ToString());
            var api = System.Activator.CreateInstance(activationType);
            return (IEventTemplate)api;
        }
    }
}
