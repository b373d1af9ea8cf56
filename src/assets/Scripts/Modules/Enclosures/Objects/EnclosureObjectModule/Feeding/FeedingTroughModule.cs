/*
 * Implements the feeding trough as a chargeable enclosure object for the Food need. It tracks
 * which animal's food type is loaded so that visuals and effects can show it. A trough can be
 * charged in three ways: by dragging a feeding bucket from the same enclosure onto an empty
 * trough, by its context menus, or for free through ReCharge. Paid charges go through
 * ChargeFeedingTroughRequest and the payment manager. Charge-count changes and food-type updates
 * both raise OnStateChanged, so visual-state listeners can query HasVisualState again.
 */
using System;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Animals.Needs;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Sound.Scripts;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Services;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.EnclosureObjects.Feeding
{
    public class FeedingTroughModule : EnclosureObjectChargeModule, IVisualStateProvider, IEntityDragOverHandler
    {
        private AnimalFactory _animalFactory;

        private AnimalFoodType _currentFoodType;

        public FeedingTroughModule(EnclosureObjectDataProvider dataProvider, IMessageBus bus, IFactoryManager factoryManager, PinModule pinModule) : base(dataProvider, bus, NeedType.Food, pinModule)
        {
            _animalFactory = factoryManager.GetFactory<AnimalFactory>();
            // Restores the displayed food type from the stored ChargedAnimal as soon as the module
            // is built.
            UpdateFoodType();
        }

        public event VisualStateChangedEvent OnStateChanged;

        public override Type ContextMenu
        {
            get
            {
                return typeof(FeedingTroughContextMenu);
            }
        }

        public bool HasVisualState(string state)
        {
            // True only when the trough has charges and the state name, parsed case-insensitively,
            // equals the current food type. Enum.Parse throws for names that are not
            // AnimalFoodType members.
            return _dataProvider.Data.Charges > 0 && _currentFoodType == (AnimalFoodType)Enum.Parse(typeof(AnimalFoodType), state, true);
        }

        public override void ValidateCharges()
        {
            // The base validation comes first. After it, the charges are reset if the animal has
            // changed, and then the food type is refreshed.
            base.ValidateCharges();
            UpdateChargesAndXpFactor();
            UpdateFoodType();
        }

        private void UpdateChargesAndXpFactor()
        {
            // First requires at least one animal in the enclosure and throws when there is none.
            var animal = _dataProvider.EnclosureEntity.GetModule<EnclosureContainerModule>().GetContainedObjectsByModule<AnimalDataProvider>().First();
            var animalModule = animal.GetModule<AnimalDataProvider>();
            // When a feeding-type trough was charged for a different animal than the one now in
            // the enclosure, it is emptied, its XP factor drops to 1 and it is re-bound to the
            // current animal.
            if (_dataProvider.Data.ChargedAnimal != animalModule.Template.Id && _dataProvider.Template.Type == EnclosureObjectType.Feeding) {
                SetCharges(0);
                SetXpFactor(1);
                _dataProvider.Data.ChargedAnimal = animalModule.Template.Id;
            }
        }

        protected override void OnChargesChanged()
        {
            base.OnChargesChanged();
            if (OnStateChanged != null) {
                OnStateChanged();
            }
        }

        public void HandleDragOver(object draggedObject)
        {
            // Only an empty trough accepts a bucket.
            if (Charges > 0) {
                return;
            }
            // The bucket must belong to the same enclosure entity as this trough.
            if (draggedObject != null && draggedObject is FeedingBucket && (draggedObject as FeedingBucket).Enclosure.Owner == _dataProvider.EnclosureEntity) {
                Charge((draggedObject as FeedingBucket).FoodType, (draggedObject as FeedingBucket).PriceDisplay.Price);
            }
        }

        /// <summary>
        /// Builds the charge request for the enclosure's first animal and hands it to the payment
        /// manager. The particle effect and TroughChargedMessage are published only when
        /// ExecuteRequest returns true. First throws if the enclosure has no animals.
        /// </summary>
        public void Charge(FoodType foodType, IBasePrice price)
        {
            var animal = _dataProvider.EnclosureEntity.GetModule<EnclosureContainerModule>().GetContainedObjectsByModule<AnimalDataProvider>().First();
            var animalModule = animal.GetModule<AnimalDataProvider>();
            var request = new ChargeFeedingTroughRequest(price, this, foodType, animalModule.Template.Id);
            if (ServiceLocator.Instance.GetService<IPaymentManager>().ExecuteRequest(request)) {
                // The effect name is built from the current food type, for example "TroughEffect_"
                // followed by that AnimalFoodType name.
                var effect = new ParticleVisualEffect(Owner.Spatial.Cell.CenterWorldPos(), Vector3.zero, "TroughEffect_" + _currentFoodType, null);
                ServiceLocator.Instance.GetService<IMessageBus>().Publish(new EffectMessage(this, effect));

                _bus.Publish(new TroughChargedMessage(this, this));
            }
        }

        protected override void OnNeedPinClicked()
        {
            // Opens the feeding UI for this enclosure and asks for focus on the trough's cell and
            // its occupied-cell bounds.
            _bus.Publish(new ToggleFeedingUIMessage(this, true, _dataProvider.EnclosureEntity.GetModule<EnclosureDataProvider>(), true));
            _bus.Publish(new FocusMessage(Owner.Spatial.Cell, this, true, true, Owner.Spatial.OccupiedCells.Bounds, null));
        }

        internal override PinConfig CreateNeedPinConfig()
        {
            var config = new PinConfig("animal_feeding", PinBaseType.StandardPin, Single.PositiveInfinity);
            config.IconName = "icon_trog";
            config.Depth = 0;
            // The trough pin reacts on press.
            config.ClickOnPress = true;
            return config;
        }

        public void UpdateFoodType()
        {
            // When no animal is recorded, the previous food type is kept, but listeners are still
            // notified.
            if (!string.IsNullOrEmpty(_dataProvider.Data.ChargedAnimal)) {
                var animalData = (VOAnimalTemplate)_animalFactory.GetTemplateByType(_dataProvider.Data.ChargedAnimal);
                _currentFoodType = animalData.FoodType;
            }
            if (OnStateChanged != null) {
                OnStateChanged();
            }
        }

        public override void ReCharge()
        {
            // A free recharge takes its charge count and XP factor from the "free" constants.
            SetCharges((int)Const.Get("feeding_trough_charge_gain_free"));
            SetXpFactor((int)Const.Get("feeding_trough_xp_factor_free"));
        }
    }
}
