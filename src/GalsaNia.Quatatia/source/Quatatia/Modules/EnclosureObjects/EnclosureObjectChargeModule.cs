/*
 * Shared base for enclosure objects that hold charges and collectable XP, both kept in the data
 * provider's record. While charges remain, the object serves enclosure needs that match its need
 * type. A need pin shows when it is empty and an XP pin when XP is waiting. SetCharges and
 * ConsumeCharge write the count and then call OnChargesChanged, which by default refreshes the
 * pins. Gaining charges also makes the enclosure's active need modules look for a handler again.
 * Subclasses supply the need pin, the pin-click reaction, recharging and the context menu type.
 */
using System;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Modules.Animals.Needs;
using GalsaNia.Quatatia.Modules.EnclosureObjects.Commands;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.EnclosureObjects
{
    public abstract class EnclosureObjectChargeModule : ISimulationListener, IPinActionHandler, IEnclosureObjectChargeModule, IContextMenuProvider, IEnclosureNeedHandler, IEnclosureObjectModule
    {
        public NeedType NeedType { get; private set; }
        public GameEntity Owner { get; set; }

        public string Id { get { return _dataProvider.Id; } }
        /// <summary>
        /// Charges and XP are read from the provider's record each time, so changes made through
        /// the record show up at once.
        /// </summary>
        public int Charges { get { return _dataProvider.Data.Charges; } }

        public int XpFactor { get { return _dataProvider.Data.XpFactor; } }
        public void SetXpFactor(int factor)
        {
            _dataProvider.Data.XpFactor = factor;
        }

        /// <summary>
        /// Setting Xp refreshes the pins, so the XP pin appears or hides together with the value.
        /// </summary>
        public int Xp
        {
            get { return _dataProvider.Data.Xp; }
            set
            {
                _dataProvider.Data.Xp = value;
                UpdatePins();
            }
        }

        public int BonusXpFactor { get { return _dataProvider.Template.BonusXPFactor; } }

        /// <summary>
        /// For example, with XpFactor 2, base 10 and BonusXpFactor 50: total 20, bonus
        /// floor(20*0.5)=10, result 30. Bonuses are floored, so a total of 7 with a 10% bonus stays
        /// 7.
        /// </summary>
        public int GetXp(int baseXp)
        {
            int totalXp = XpFactor*baseXp;
            float percentBonus = BonusXpFactor/100f;
            int bonusXp = Mathf.FloorToInt(totalXp*percentBonus);
            return totalXp + bonusXp;
        }

        public abstract void ReCharge();

        public void SetCharges(int charges)
        {
            // The count is stored before need modules are notified, so their handler search
            // already sees the new charges.
            _dataProvider.Data.Charges = charges;
            // trigger interested need modules if we gained charges
            if(charges > 0 && _dataProvider.EnclosureEntity != null)
            {
                var needModules = _dataProvider.EnclosureEntity.GetModules<EnclosureNeedModule>();
                foreach (var needModule in needModules)
                {
                    // Only active needs this object supports are re-checked, letting a need that
                    // was waiting for a handler be served by the refilled object.
                    if (needModule.NeedActive && SupportsNeed(needModule.NeedType))
                    {
                        needModule.CheckEnclosureNeedHandler();
                    }
                }
            }
            // Runs for every call, including zero charges.
            OnChargesChanged();
        }

        public void ConsumeCharge()
        {
            // The count never drops below zero, but OnChargesChanged still runs on an empty
            // object.
            if (_dataProvider.Data.Charges > 0)
            {
                _dataProvider.Data.Charges -= 1;
            }
            OnChargesChanged();
        }

        #region ISimulationListener

        public void AdvanceSimulation(Park.Simulation.ParkState state)
        {
        }

        public void UpdateSimulation()
        {
            // Pins refresh only while attached to an enclosure, because the need-pin rule for
            // feeding objects reads the container.
            if (_container != null)
            {
                UpdatePins();
            }
        }


        #endregion

        #region IPinActionHandler

        public void CommitPinAction(PinConfig pinConfig)
        {
            // Comparison by reference: both pin configs are created per instance, so only this
            // module's own pins match.
            if (ReferenceEquals(pinConfig, NEED_PIN))
            {
                // A feeding object in an enclosure without animals ignores clicks on its need pin.
                if (_dataProvider.Template.Type != EnclosureObjectType.Feeding || _container.ContainsAnimals)
                {
                    OnNeedPinClicked();
                }
            }
            if (ReferenceEquals(pinConfig, XP_PIN))
            {
                ServiceLocator.Instance.GetService<ISoundManager>().PlaySound("xp_einsammeln");
                var rsp = new CollectEnclosureObjectXpCommand(_dataProvider);
                rsp.Execute();
            }
        }

        private void UpdatePins()
        {
            // The need pin shows only when empty, and for feeding objects only while the enclosure
            // holds animals.
            if (Charges <= 0)
            {
                if (_dataProvider.Template.Type != EnclosureObjectType.Feeding || _container.ContainsAnimals)
                {
                    _pinModule.ShowPin(NEED_PIN);
                }
                else
                {
                    _pinModule.HidePin(NEED_PIN);
                }
            }
            else
            {
                _pinModule.HidePin(NEED_PIN);
            }
            if (Xp > 0)
            {
                _pinModule.ShowPin(XP_PIN);
            }
            else
            {
                _pinModule.HidePin(XP_PIN);
            }
        }

        /// <summary>
        /// No-op by default; subclasses may override it to correct the charge count.
        /// </summary>
        public virtual void ValidateCharges()
        {
        }

        /// <summary>
        /// Overrides should keep the pin refresh, or the pins will not follow charge changes.
        /// </summary>
        protected virtual void OnChargesChanged()
        {
            UpdatePins();
        }

        #endregion

        public readonly PinConfig XP_PIN = new PinConfig("xp", PinBaseType.StandardPin, float.PositiveInfinity){IconName = "icon_level", Depth = 1, IsBurstPin = true};
        /// <summary>
        /// Assigned in the constructor from the subclass, so it is fixed for the module's lifetime.
        /// </summary>
        private readonly PinConfig NEED_PIN;

        public bool AvoidContextMenuWhenHandled { get { return false; } }
        public abstract Type ContextMenu { get; }

        protected EnclosureObjectDataProvider _dataProvider;
        protected IMessageBus _bus;
        private IEmployeeManager _employeeManager;

        private PinModule _pinModule;
        private EnclosureContainerModule _container;


        public EnclosureObjectChargeModule(EnclosureObjectDataProvider dataProvider, IMessageBus bus, NeedType needType, PinModule pinModule)
        {
            _dataProvider = dataProvider;
            _bus = bus;
            // The employee manager must already be registered with the service locator when this
            // module is built.
            _employeeManager = ServiceLocator.Instance.GetService<IEmployeeManager>();
            NeedType = needType;
            // This virtual call runs before the derived constructor's body, so CreateNeedPinConfig
            // must not rely on fields the subclass assigns there.
            NEED_PIN = CreateNeedPinConfig();
            _pinModule = pinModule;
        }

        internal abstract PinConfig CreateNeedPinConfig();

        protected abstract void OnNeedPinClicked();

        /// <summary>
        /// Default matches only the constructor's need type; override to serve more.
        /// </summary>
        public virtual bool SupportsNeed(NeedType need)
        {
            return need == NeedType;
        }

        public EnclosureNeedHandlerPriority Priority { get { return EnclosureNeedHandlerPriority.Low; } }

        /// <summary>
        /// Serves the need only with at least one charge. Returning true tells the caller the need
        /// was taken, after the used command has run.
        /// </summary>
        public bool HandleEnclosureNeed(EnclosureNeedModule enclosureNeedModule)
        {
            if (SupportsNeed(enclosureNeedModule.NeedType) && Charges > 0)
            {
                new EnclosureObjectUsedCommand(enclosureNeedModule, this).Execute();
                return true;
            }
            return false;
        }

        public GameEntity EnclosureEntity
        {
            get { return _container == null ? null : _container.Owner; }
            // Stores the enclosure's container module, and the getter returns that module's owner;
            // assigning null detaches the object.
            set { _container = value == null ? null : value.GetModule<EnclosureContainerModule>(); }
        }
    }
}
