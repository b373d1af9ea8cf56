/*
 * Shared engine for an enclosure's per-type needs, ticked through UpdateSimulation. Subclasses say
 * where the due time is stored and what a pin click opens. This class decides when a due need
 * becomes active, marks it on each contained animal, shows or hides the need pin and publishes a
 * change message. Before raising the need it offers it to contained need handlers in Priority
 * order. ResetNeed schedules the next due time from an animal's template and clears everything
 * again.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Animals.Needs;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.EnclosureObjects;
using GalsaNia.Quatatia.Modules.Enclosures.Messages;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Enclosures
{
    public abstract class EnclosureNeedModule : IGameEntityModule, ISimulationListener, IPinActionHandler, IDisposable
    {
        protected readonly PinConfig NEED_PIN;

        private bool _needActive;

        protected EnclosureDataProvider _enclosure;
        protected EnclosureContainerModule _containerModule;
        private PinModule _pinModule;
        private IInputManager _inputManager;
        protected IMessageBus _messageBus;

        private MessageSubscriptionToken _token;

        /// <summary>
        /// Read by the base constructor before any subclass constructor runs, so overrides must
        /// return a value without relying on subclass fields.
        /// </summary>
        public abstract NeedType NeedType { get; }
        public abstract bool HasNeed();
        public abstract void SetNeed(EpochTime time);

        private List<IEnclosureNeedHandler> _needHandlers = new List<IEnclosureNeedHandler>();

        public EnclosureNeedModule(IInputManager inputManager, IMessageBus messageBus, EnclosureDataProvider enclosure, EnclosureContainerModule containerModule, PinModule pinModule)
        {
            _inputManager = inputManager;
            _enclosure = enclosure;
            _containerModule = containerModule;
            _pinModule = pinModule;
            _messageBus = messageBus;

            // The pin id embeds the lowercased need type, so Food gives "enclosure_needfood_pin",
            // and the enum's integer value becomes the pin depth.
            NEED_PIN = new PinConfig("enclosure_need" + NeedType.ToString().ToLower() + "_pin", PinBaseType.StandardPin, float.PositiveInfinity)
            {
                RemoveOnClick = false,
                Depth = (int)NeedType
            };

            NEED_PIN.IconName = VOAnimalNeed.GetIcon(NeedType);
        }

        public bool NeedActive
        {
            get { return _needActive; }
            set
            {
                // Publishing only on a real change keeps the repeated assignments made on each
                // tick silent.
                if (_needActive != value)
                {
                    _needActive = value;
                    OnNeedActiveChanged();
                }
            }
        }

        protected virtual void OnNeedActiveChanged()
        {
            _messageBus.Publish(new EnclosureNeedChangedMessage(this, NeedActive, NeedType, _containerModule));
        }

        internal EnclosureDataProvider EnclosureDataProvider { get { return _enclosure; } }
        internal EnclosureContainerModule EnclosureContainterModule { get { return _containerModule; } }

        public GameEntity Owner { get; set; }

        /// <summary>
        /// While this is set, UpdateSimulation does not re-show the pin of an active need.
        /// </summary>
        public bool IsHandlingNeed { get; set; }

        internal void CheckEnclosureNeedHandler()
        {
            // The handler result is ignored here; nothing else changes if no handler accepts.
            if (NeedActive)
            {
                TryHandleByNeedHandler();
            }
        }

        /// <summary>
        /// Maps the given type, not this module's own, to an employee work type; any other type
        /// gives Unknown.
        /// </summary>
        public EmployeeWorkType GetEmployeeWorkType(NeedType needType)
        {
            if (needType == NeedType.Play)
            {
                return EmployeeWorkType.SatisfyNeedPlay;
            }
            if (needType == NeedType.Food)
            {
                return EmployeeWorkType.SatisfyNeedFood;
            }
            if (needType == NeedType.Care)
            {
                return EmployeeWorkType.SatisfyNeedCare;
            }
            return EmployeeWorkType.Unknown;
        }

        public void ResetNeed(AnimalDataProvider animal)
        {
            // If the template has no need of this type, the due time is left unchanged, but the
            // animals are still cleared and the pin hidden.
            var need = animal.Template.Needs.FirstOrDefault(e => e.NeedType == NeedType);

            if (need != null)
            {
                // The next due time is built from the matching need's Duration.
                SetNeed(EpochTime.FromDelta(need.Duration));
            }

            var animals = _containerModule.GetContainedObjectsByModule<AnimalDataProvider>();

            foreach (var containedAnimal in animals)
            {
                containedAnimal.GetModule<AnimalDataProvider>().ToggleNeed(NeedType, false, false, false);
            }

            _pinModule.HidePin(NEED_PIN);
            NeedActive = false;
        }

        public void AdvanceSimulation(ParkState state)
        {
        }

        private void UpdateNeedHandlers()
        {
            _needHandlers.Clear();

            var entities = _containerModule.GetContainedObjectsByModule<IEnclosureNeedHandler>();

            foreach (var entity in entities)
            {
                _needHandlers.Add(entity.GetModule<IEnclosureNeedHandler>());
            }

            // Sorts in ascending order, so a lower Priority value is tried first; List.Sort is
            // unstable, so handlers with equal priority have no guaranteed order.
            _needHandlers.Sort((a, b) => a.Priority.CompareTo(b.Priority));
        }

        public void UpdateSimulation()
        {
            // On each tick there are four cases. A due, active need re-shows its pin, which a
            // click hides, unless IsHandlingNeed is set. A due, inactive need with animals is
            // offered to handlers and raised only if none accepts. A due need in an empty
            // enclosure waits. A need that is no longer due is lowered.
            if (HasNeed())
            {
                if (NeedActive)
                {
                    if (!IsHandlingNeed)
                    {
                        _pinModule.ShowPin(NEED_PIN);
                    }
                }
                else
                {
                    var animals = _containerModule.GetContainedObjectsByModule<AnimalDataProvider>();
                    if (animals.Count() > 0)
                    {
                        // An accepting handler leaves the need inactive, so the offer is made
                        // again on every tick while the need stays due.
                        if (!TryHandleByNeedHandler())
                        {
                            foreach (var animal in animals)
                            {
                                animal.GetModule<AnimalDataProvider>().ToggleNeed(NeedType, true, false, true);
                            }

                            _pinModule.ShowPin(NEED_PIN);
                            NeedActive = true;
                        }
                    }
                }
            }
            else
            {
                if (NeedActive)
                {
                    _pinModule.HidePin(NEED_PIN);
                    NeedActive = false;
                }
            }
        }

        private bool TryHandleByNeedHandler()
        {
            // The list is rebuilt on every attempt, so handlers added or removed since the last
            // tick are picked up, and the first one that returns true ends the search.
            UpdateNeedHandlers();

            foreach (var handler in _needHandlers)
            {
                if (handler.HandleEnclosureNeed(this))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the charge module of the first contained object that supports this need type, or
        /// null when none does.
        /// </summary>
        internal IEnclosureObjectChargeModule GetEnclosureObjectChargeModule()
        {
            var found = FindEnclosureObjectForNeed();

            if (found != null)
            {
                return found.GetModule<IEnclosureObjectChargeModule>();
            }
            return null;
        }

        private GameEntity FindEnclosureObjectForNeed()
        {
            var objects = _containerModule.GetContainedObjectsByModule<IEnclosureObjectChargeModule>();

            foreach (var obj in objects)
            {
                if (obj.GetModule<IEnclosureObjectChargeModule>().SupportsNeed(NeedType))
                {
                    return obj;
                }
            }
            return null;
        }

        public void CommitPinAction(PinConfig pinConfig)
        {
            // Uses reference comparison, so pins from other configs are ignored.
            if (pinConfig == NEED_PIN)
            {
                // The pin is hidden before the subclass hook runs; if the need is still active and
                // not being handled, the next UpdateSimulation shows it again.
                _pinModule.HidePin(NEED_PIN);

                NeedPinClicked();
                _messageBus.Publish(new NeedPinClickedMessage(this, NeedType));
            }
        }

        protected abstract void NeedPinClicked();

        public void Dispose()
        {
            if (_token != null)
            {
                _token.Dispose();
            }
        }
    }
}
