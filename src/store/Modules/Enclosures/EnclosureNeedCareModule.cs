/*
 * Drives the enclosure's care need and the cleaning minigame that satisfies it. Whether the need
 * is due comes from the enclosure's stored CareTime, while the shared base module decides when the
 * pin shows and the need becomes active. Clicking the pin publishes a message to open the care UI.
 * GetDirt then picks free interior cells to dirty and resets the counters, DirtRemoved counts each
 * cleaned spot, and Accelerate resets the need for the enclosure and closes the UI. Visual-state
 * listeners are told whenever NeedActive flips.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Enclosures.Messages;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Modules.Animals.Needs;
using GalsaNia.Quatatia.Modules.Animals.Needs.Care;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Sound.Scripts;
using GalsaNia.Quatatia.Park.EntityModules;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using UnityEngine;
using System;

namespace GalsaNia.Quatatia.Modules.Enclosures
{
    public class EnclosureNeedCareModule : EnclosureNeedModule, IVisualStateProvider
    {
        /// <summary>
        /// One generator is kept per module, so repeated shuffles in GetDirt draw from the same
        /// sequence.
        /// </summary>
        private System.Random _random;
        private IInputManager _inputManager;

        public EnclosureNeedCareModule(IInputManager inputManager, IMessageBus messageBus, EnclosureDataProvider enclosure, EnclosureContainerModule containerModule, PinModule pinModule)
            : base(inputManager, messageBus, enclosure, containerModule, pinModule)
        {
            _random = new System.Random();
            _inputManager = inputManager;

            // Runs after the base constructor has built NEED_PIN, so only the care pin is set to
            // click on press.
            NEED_PIN.ClickOnPress = true;
        }

        /// <summary>
        /// Raised after the base has published its need-changed message, and only when NeedActive
        /// actually changes.
        /// </summary>
        public event VisualStateChangedEvent OnStateChanged;

        public int SpawnedDirt { get; private set; }

        public int RemovedDirt { get; private set; }

        public override NeedType NeedType
        {
            get { return NeedType.Care; }
        }

        public override bool HasNeed()
        {
            // A null CareTime means no care is scheduled; otherwise the need is due once no
            // seconds remain.
            return _enclosure.Data.CareTime != null && _enclosure.Data.CareTime.GetRemainingSeconds() <= 0;
        }

        public override void SetNeed(EpochTime time)
        {
            _enclosure.Data.CareTime = time;
        }

        protected override void NeedPinClicked()
        {
            _messageBus.Publish(new ToggleCareUIMessage(this, this, true));
        }

        protected override void OnNeedActiveChanged()
        {
            base.OnNeedActiveChanged();

            if (OnStateChanged != null)
            {
                OnStateChanged();
            }
        }

        public bool HasVisualState(string state)
        {
            // Only the "Care" state is ever reported, and only while the need is active.
            return state == "Care" && NeedActive;
        }

        public DirtInfo GetDirt()
        {
            // Asks for at least five spots, or one per contained animal when there are more; for
            // example, 3 animals give 5 and 8 animals give 8.
            SpawnedDirt = Math.Max(5, _containerModule.GetContainedObjectsByModule<AnimalDataProvider>().Count());

            RemovedDirt = 0;

            var border = Owner.GetModule<BorderModule>();
            // Keeps interior cells where every entity found is this enclosure, which includes
            // cells with no entity at all.
            var insideCells = border.InnerCells.Where(each => Owner.EntityManager.GetEntitiesAt(each).All(e => e == Owner));

            // Randomize returns a list, so the Count and ElementAt calls below see one fixed
            // order; a lazy OrderBy would reshuffle on each enumeration.
            insideCells = Randomize(insideCells);
            // Caps the spot count at the number of free cells; for example, 8 wanted with 4 free
            // gives 4.
            SpawnedDirt = Math.Min(SpawnedDirt, insideCells.Count());

            var dirtyCells = new List<Cell>();
            var heavyDirtyCells = new List<Cell>();

            for (int i = 0; i < SpawnedDirt; i++)
            {
                dirtyCells.Add(insideCells.ElementAt(i));
            }

            var dirt = new DirtInfo();
            dirt.SimpleDirt = dirtyCells;
            dirt.HeavyDirt = heavyDirtyCells;

            return dirt;
        }

        private IEnumerable<T> Randomize<T>(IEnumerable<T> source)
        {
            return source.OrderBy(item => _random.Next()).ToList();
        }

        /// <summary>
        /// Called once per cleaned spot: it plays the "schrubben" sound, adds one to RemovedDirt
        /// and announces the position.
        /// </summary>
        public void DirtRemoved(Vector3 position)
        {
            ServiceLocator.Instance.GetService<ISoundManager>()
                .PlaySound("schrubben");

            RemovedDirt += 1;

            _messageBus.Publish(new DirtRemovedMessage(this, position));
        }

        public void Accelerate()
        {
            // Each ResetNeed call overwrites CareTime from that animal's template, so the last
            // animal with a care need sets the next due time. With no animals the time is left as
            // is, but input mode still stops and the UI closes.
            var animals = Owner.GetModule<EnclosureContainerModule>().GetContainedObjectsByModule<AnimalDataProvider>();

            foreach (var animal in animals)
            {
                ResetNeed(animal.GetModule<AnimalDataProvider>());
            }

            _inputManager.StopInputMode();
            _messageBus.Publish(new ToggleCareUIMessage(this, this, false));
        }
    }
}
