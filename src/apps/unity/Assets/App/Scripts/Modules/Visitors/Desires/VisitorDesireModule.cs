/*
 * Gives one visitor at most one desire at a time and shows it as a thought bubble pin. On each
 * UpdateSimulation the module keeps showing a held desire, or drops it when the manager flagged it
 * Disposing or the visitor is leaving. A visitor without a desire claims a free slot from the
 * manager once it is neither entering nor leaving. A desire dropped for any reason other than
 * leaving counts as fulfilled and makes the visitor happy. Tapping the bubble opens a popup whose
 * button opens the shop filtered to the desire's categories.
 */
using System;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Shop.Scripts;
using GalsaNia.Quatatia.Modules.Visitors.Mood;
using GalsaNia.Quatatia.Modules.Visitors.Movement;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.Services;


namespace GalsaNia.Quatatia.Modules.Visitors.Desires
{
    /// <summary>
    /// a Desire a visitor can have, it asks the DesireManager for a new desire if it has no desire assigned
    /// </summary>
    public class VisitorDesireModule : IGameEntityModule, ISimulationListener, IDisposable, IPinActionHandler
    {
        private IVisitorDesireManager _desireManager;
        private IVisitorDesire _currentDesire;
        private VisitorData _visitorData;
        private PinModule _pinModule;
        /// <summary>
        /// Each module has one pin config. Its IconName is updated from the current desire, and
        /// CommitPinAction recognizes the bubble by comparing against this instance.
        /// </summary>
        private readonly PinConfig DESIRE_BUBBLE = new PinConfig(
            "desire_bubble", PinBaseType.ThoughtBubble)
            {RemoveOnClick = false, OffsetX = 60, OffsetY = 180, IsBurstPin = false };
        private IMessageBus _messageBus;
        private VisitorMoodModule _visitorMoodModule;
        private AgentModule _agentModule;

        public VisitorDesireModule(VisitorData visitorData, PinModule pinModule, IVisitorDesireManager desireManager, IMessageBus messageBus, VisitorMoodModule visitorMoodModule, AgentModule agentModule)
        {
            _visitorData = visitorData;
            _pinModule = pinModule;
            _desireManager = desireManager;
            _messageBus = messageBus;
            _visitorMoodModule = visitorMoodModule;
            _agentModule = agentModule;
        }

        public GameEntity Owner
        {
            set; get;
        }

        public void AdvanceSimulation(ParkState state)
        {

        }

        public void UpdateSimulation()
        {
            // the desire should get removed when the desire is refreshed
            if (_currentDesire != null)
            {
                var visitorIsLeaving = _agentModule.ContainsJob(typeof(LeaveParkJob));
                var desireRefreshed = _currentDesire.Disposing;
                // While the desire holds, the pin is shown again on every update.
                if (!desireRefreshed && !visitorIsLeaving)
                {
                    DESIRE_BUBBLE.IconName = _currentDesire.Template.DesireType.GetIconName();
                    _pinModule.ShowPin(DESIRE_BUBBLE);
                    return;
                }

                _pinModule.HidePin(DESIRE_BUBBLE);
                _currentDesire = null;
                // A leaving visitor frees its slot for others. A disposed slot was already removed
                // from the manager's list, so it needs no unassign.
                if (visitorIsLeaving)
                {
                    _desireManager.UnassignDesire(_visitorData);
                }
                else
                {
                    // if the user bought the desired product, change the mood
                    _visitorMoodModule.ChangeMood(MoodType.Happy, MoodReason.DesireFulfilled);
                }
            }
            else
            {
                // current desire == null
                if (_agentModule.ContainsJob(typeof(EnterParkJob)) || _agentModule.ContainsJob(typeof(LeaveParkJob)))
                    return;


                // May return null when all slots are taken, in which case the request repeats on
                // the next update.
                _currentDesire = _desireManager.AssignDesire(_visitorData);
            }
        }

        public void Dispose()
        {
            // Frees the manager slot so a removed visitor does not keep it claimed.
            if (_currentDesire != null)
            {
                _desireManager.UnassignDesire(_visitorData);
                _currentDesire = null;
            }
        }

        public void CommitPinAction(PinConfig pinConfig)
        {

            if (_currentDesire != null && pinConfig == DESIRE_BUBBLE)
            {
                // The text key comes from the lower-cased desire type, so Toilets gives
                // "popup_need_toilets_text".
                _messageBus.Publish<ShowPopupMessage>(new ShowTextMessage(this,
                    Loca.Get("popup_need_" + _currentDesire.Template.DesireType.ToString().ToLower() + "_text"), Loca.Get("popup_need_general_title"),
                    DESIRE_BUBBLE.IconName,
                    new[] { new NotificationButton(Loca.Get("button_to_shop"), OnOpenShop) }));
            }
        }

        private void OnOpenShop(INotification notification)
        {
            // The desire may have been dropped between showing the popup and the button click.
            if (_currentDesire == null)
            {
                return;
            }
            _messageBus.Publish(new Navigate(this, typeof(ShopWindow), NavigateAction.Show, 
                WindowMode.ShowBalance | WindowMode.ShowAdvisor, 
                new ShopWindowAction(_currentDesire.Template.ShopCategories, null)));
        }


    }
}
