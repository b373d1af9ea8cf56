/*
 * Runs a park entity's construction timer. The completion time is kept in the construction data,
 * and a non-null completion time is what "under construction" means. StartConstruction sets that
 * time from the template's duration, switches the renderer into the "under_construction" state,
 * may schedule a push notification and tells the owner's IConstructionStateListener modules. Each
 * simulation update shows an acceleration pin while time remains and a finish pin once it has run
 * out. Tapping them leads to BuyFinishConstruction or FinishConstructionCommand. Accelerate and
 * Finish both clear the completion time, reset the renderer state and tell listeners that
 * construction has finished; Accelerate also cancels the scheduled notification.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Input;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Modules.PushNotifications;
using GalsaNia.Quatatia.Modules.Settings;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Sound.Scripts;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.Services;
using System;
using System.Collections.Generic;
using GalsaNia.Core.Service;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;

namespace GalsaNia.Quatatia.Modules.Construction.Entities
{
    public class EntityConstructionModule :
        IGameEntityModule,
        ISimulationListener,
        IContextMenuButtonProvider,
        IPinActionHandler,
        IContextMenuProvider,
        IRenderListenerModule,
        IGameEntityStateListener,
        IPushNotificationProvider
    {
        private IConstructionTemplate _template;
        /// <summary>
        /// The only construction state; every check in this module derives from
        /// _data.CompletionTime being null or not.
        /// </summary>
        private IConstructionData _data;

        private PinModule _pinModule;
        private ISettingsManager _settings;
        private IConstructionManager _construction;
        private IMessageBus _bus;
        private ISoundManager _soundManager;
        private IPushNotificationsManager _pnManager;

        /// <summary>
        /// Both pin configs are per-instance objects that CommitPinAction compares by reference, so
        /// the same instances must be passed to ShowPin and HidePin.
        /// </summary>
        private readonly PinConfig FINISH_PIN = new PinConfig("icon_bestaetigen", Modules.Pins.PinBaseType.GreenPin, float.PositiveInfinity) { Depth = 3 };
        private readonly PinConfig ACCELERATE_PIN = new PinConfig("icon_fast_forward", Modules.Pins.PinBaseType.AccelerationPin, float.PositiveInfinity) { Depth = 3 };

        /// <summary>
        /// Owner is not set here; it must be assigned before any member that reads Owner runs.
        /// </summary>
        public EntityConstructionModule(
            IConstructionTemplate template,
            IConstructionData data,
            string commandBaseName,
            PinModule pinModule,
            ISettingsManager settings,
            IConstructionManager construction,
            IMessageBus bus,
            ISoundManager soundManager,
            IPushNotificationsManager pushNotificationsManager)
        {
            _template = template;
            _data = data;
            CommandBaseName = commandBaseName;
            _pinModule = pinModule;
            _settings = settings;
            _construction = construction;
            _bus = bus;
            _soundManager = soundManager;
            _pnManager = pushNotificationsManager;
        }

        public string CommandBaseName
        {
            get;
            private set;
        }

        public GameEntity Owner
        {
            get;
            set;
        }

        public void StartConstruction()
        {
            // The completion time is built from the template's construction time as a delta
            // (FromDelta).
            _data.CompletionTime = EpochTime.FromDelta(_template.ConstructionTime);
            // Switches the renderer right away instead of waiting for the next UpdateSimulation
            // while Ready.
            UpdateState();

            _soundManager.PlaySound("baustelle");

            // The notification fires at the completion time and is keyed by the park object's id,
            // the same key CancelNotifications uses to withdraw it.
            if(_settings.Settings.NotificationBuildingFinishedEnabled)
            {
                // The product template is reached through the construction plan of the owner's
                // template and is used only for the translated building name.
                IProductTemplate product = _construction.GetPlanForObject(Owner.GetModule<ParkObjectDataProvider>().Template.Id).ProductTemplate;

                DateTime fti = _data.CompletionTime.DateTime;

                _pnManager.SendNotification(PushNotificationType.ConstructionFinished, Services.Loca.Get("push_notification_building_finished_title"), Services.Loca.Get("push_notification_building_finished_content", "buildingName", ProductUtils.GetTranslation(product.Id)), fti, Owner.GetModule<ParkObjectDataProvider>().Id, string.Empty);
            }

            // Listeners are the other modules attached to the same owner entity.
            foreach(IConstructionStateListener listener in Owner.GetModules<IConstructionStateListener>())
            {
                listener.OnConstructionStarted();
            }
        }

        public bool UnderConstruction
        {
            get
            {
                // Stays true after the remaining seconds reach zero; construction ends only when
                // Finish or Accelerate clears the time.
                return CompletionTime != null;
            }
        }

        public EpochTime CompletionTime
        {
            get { return _data.CompletionTime; }
        }

        public void AdvanceSimulation(ParkState state)
        {
        }

        public void UpdateSimulation()
        {
            // The renderer state is only re-synced while Ready; the Default state is handled in
            // OnEntityStateChanged.
            if(Owner.CurrentState == GameEntityState.Ready)
            {
                UpdateState();
            }

            if(CompletionTime != null)
            {
                // For example, with 30 seconds left the acceleration pin shows and the finish pin
                // hides; at 0 or below they swap.
                if(CompletionTime.GetRemainingSeconds() <= 0)
                {
                    _pinModule.ShowPin(FINISH_PIN);
                    _pinModule.HidePin(ACCELERATE_PIN);
                }
                else
                {
                    // Refreshed on every update so the pin always carries the current completion
                    // time.
                    ACCELERATE_PIN.Data = CompletionTime;
                    _pinModule.ShowPin(ACCELERATE_PIN);
                    _pinModule.HidePin(FINISH_PIN);
                }
            }
        }

        public void Accelerate()
        {
            // Clears the timer regardless of remaining time, then removes the pin, withdraws the
            // pending push notification and notifies listeners.
            _data.CompletionTime = null;
            UpdateState();
            _pinModule.HidePin(ACCELERATE_PIN);
            CancelNotifications();
            NotifyListenersOnFinished();
        }

        /// <summary>
        /// Unlike Accelerate, it neither hides a pin nor cancels the push notification.
        /// </summary>
        public void Finish()
        {
            _data.CompletionTime = null;
            UpdateState();
            NotifyListenersOnFinished();
        }

        private void UpdateState()
        {
            if(UnderConstruction)
            {
                SetState("under_construction");
            }
            else
            {
                SetState(null);
            }
        }

        private void SetState(string state)
        {
            // Assigns only on change, so calling this on every simulation update does not rewrite
            // an unchanged state.
            if(Owner.Renderer.State != state)
            {
                Owner.Renderer.State = state;
            }
        }

        /// <summary>
        /// Yields a single button while under construction and nothing otherwise.
        /// </summary>
        public IEnumerable<ContextMenuButtonConfig> GetButtonConfig()
        {
            if(UnderConstruction)
            {
                // MaxAmount is the full construction duration and RemainingSeconds the time left.
                // The UnderConstruction check guarantees CompletionTime is set here.
                yield return new ContextMenuButtonConfig
                {
                    Icon = "icon_fast_forward",
                    CloseOnClick = true,
                    ClickDelegate = delegate(ContextMenuButton b)
                    {
                        BuyFinishConstruction();
                    },
                    Priority = -5,
                    ToolTip = Services.Loca.Get("finish_construction"),
                    MaxAmount = _template.ConstructionTime,
                    RemainingSeconds = CompletionTime.GetRemainingSeconds()
                };
            }
        }

        /// <summary>
        /// Expects the entity to be under construction, since it reads CompletionTime directly.
        /// Once no time remains it does nothing, and the finish pin takes over. Payment runs only
        /// after the player confirms the popup.
        /// </summary>
        public void BuyFinishConstruction()
        {
            if(CompletionTime.GetRemainingSeconds() > 0)
            {
                AccelerateConstructionRequest request = new AccelerateConstructionRequest(this);
                request.ShowConfirmationPopup(Services.Loca.Get("finish_construction"), Services.Loca.Get("finish_construction_popup_content"), delegate(INotification not)
                {
                    ServiceLocator.Instance.GetService<Payment.IPaymentManager>().ExecuteRequest(request);
                }, "icon_fast_forward", null, "alert_button_yes");
            }
        }

        public void ShowFinishPopup()
        {
            // Publishes a yes/no popup; "yes" hides the finish pin and runs the finish command,
            // and "no" has no handler.
            _bus.Publish<ShowPopupMessage>(new ShowTextMessageYesNo(
                this,
                Services.Loca.Get("popup_finish_enclosure_text"),
                Services.Loca.Get("popup_finish_enclosure_title"),
                "icon_bestaetigen",
                new NotificationButton.NotificationDelegate(delegate(INotification popup)
                {
                    _pinModule.HidePin(FINISH_PIN);
                    new FinishConstructionCommand(this).Execute();
                }),
                null));
        }
        #region IPinActionHandler

        public void CommitPinAction(PinConfig pinConfig)
        {
            // Reference comparison against this module's own pin instances.
            if(pinConfig == FINISH_PIN)
            {
                FinishConstructionCommand command = new FinishConstructionCommand(this);
                command.Execute();
            }
            else if(pinConfig == ACCELERATE_PIN)
            {
                BuyFinishConstruction();
            }
        }

        #endregion IPinActionHandler

        public bool AvoidContextMenuWhenHandled
        {
            get
            {
                // Becomes true once construction is over.
                return !Owner.GetModule<EntityConstructionModule>().UnderConstruction;
            }
        }

        public Type ContextMenu
        {
            get
            {
                return typeof(ConstructionContextMenu);
            }
        }

        private void NotifyListenersOnFinished()
        {
            foreach(IConstructionStateListener listener in Owner.GetModules<IConstructionStateListener>())
            {
                listener.OnConstructionFinished();
            }
        }

        public void OnRendererInit()
        {
        }

        public void OnRendererDeInit()
        {
        }

        public void OnEntityStateChanged(global::GalsaNia.Core.Game.Entities.GameEntityState oldState, global::GalsaNia.Core.Game.Entities.GameEntityState newState)
        {
            // Reaching Ready with no completion time means construction is already done, so
            // listeners hear a finish event here as well.
            if(newState == GameEntityState.Ready && CompletionTime == null)
            {
                NotifyListenersOnFinished();
            }

            // Default always clears the renderer state, even while under construction; every other
            // state re-derives it.
            if(newState == GameEntityState.Default)
            {
                SetState(null);
            }
            else
            {
                UpdateState();
            }
        }

        public void CancelNotifications()
        {
            _pnManager.CancelNotification(PushNotificationType.ConstructionFinished, Owner.GetModule<ParkObjectDataProvider>().Id);
        }
    }

    /// <summary>
    /// Networked command that finishes a construction. It sends the park object id as
    /// "instance_id", then finishes locally, plays the construction sound, counts a per-template
    /// statistic and fires a firework effect at the entity's center cell.
    /// </summary>
    public class FinishConstructionCommand : Commands.AbstractCommand
    {
        EntityConstructionModule _module;

        public FinishConstructionCommand(EntityConstructionModule module)
        {
            _module = module;
        }

        public override string CommandName
        {
            get
            {
                // For example, a base name of "Enclosure" gives "finishEnclosure".
                return "finish" + _module.CommandBaseName;
            }
        }

        protected override void AddTransferData(global::System.Collections.Generic.Dictionary<string, object> data)
        {
            data.Add("instance_id", _module.Owner.GetModule<ParkObjectDataProvider>().Id);
        }

        protected override void ExecuteCommand()
        {
            _module.Finish();
            GalsaNia.Core.Service.ServiceLocator.Instance.GetService<ISoundManager>().PlaySound("baustelle");

            // The statistic key is the template id with "_finished" appended, incremented by one
            // per finish.
            _statistics.IncrementStat(_module.Owner.GetModule<ParkObjectDataProvider>().Template.Id + "_finished", 1);

            // _messageBus and _statistics come from the AbstractCommand base.
            ParticleVisualEffect effect = new ParticleVisualEffect(_module.Owner.Spatial.CenterCell.CenterWorldPos(), UnityEngine.Vector3.zero, "3DFirework", null);
            _messageBus.Publish(new EffectMessage(this, effect));
        }
    }
}
