/*
 * Runs the breeding feature: it keeps the player's breeding slots, opens the breeding windows, and
 * starts, speeds up, finishes and cleans up breedings, charging through the payment manager. Slot
 * templates come from a template request, and the player's slots come from the user data message;
 * slots the user lacks are then added as locked. The breeding building module is cached from the
 * main park or from the first built entity. Each paid action builds a request and, where a popup
 * is shown, runs it only after the player confirms. Success chances combine the male's template
 * chance with fodder factors from constants and a statistics bonus.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Application;
using System.Linq;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Breeding.Commands;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.PushNotifications;
using GalsaNia.Quatatia.Modules.Settings;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Templates;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User.Level;
using GalsaNia.Quatatia.User.Messages;

namespace GalsaNia.Quatatia.Modules.Breeding
{
    /// <summary>
    /// Acts as both the breeding service and a template requester, so the templates it loads
    /// through GetRequest feed the same slot list it builds from user data.
    /// </summary>
    public class BreedingManager : InitializableService, IBreedingManager, ITemplateRequester
    {
        private BreedingBuildingModule _breedingBuilding;
        private readonly IInstanceManager _instanceManager;
        private readonly IPaymentManager _payment;
        /// <summary>
        /// Holds the user's slots plus one locked placeholder per template the user has no slot
        /// for.
        /// </summary>
        private List<VOBreedingSlot> _breedingSlots;
        /// <summary>
        /// Set only by OnGetBreedingSlotsResult; GetTemplate, AddLockedBreedingSlots and
        /// GetSlotPrice need it to be filled first.
        /// </summary>
        private List<VOBreedingSlotTemplate> _breedingSlotTemplates;
        private IConstructionManager _constructions;
        private IFactoryManager _factoryManager;
        private readonly IUserLevelProvider _userLevel;
        private readonly IStatistics _statistics;
        private readonly ISettingsManager _settings;
        private readonly INavigator _navigator;
        private readonly IPushNotificationsManager _pnManager;

        public BreedingManager(IMessageBus messageBus,
                                IInstanceManager instanceManager,
                                IPaymentManager payment,
                                IUserLevelProvider userLevel,
                                IStatistics statistics,
                                ISettingsManager settings,
                                INavigator navigator,
                                IPushNotificationsManager pushNotifications)
            : base(messageBus)
        {
            _instanceManager = instanceManager;
            _payment = payment;
            _userLevel = userLevel;
            _statistics = statistics;
            _settings = settings;
            _navigator = navigator;
            _pnManager = pushNotifications;
        }

        /// <summary>
        /// Created in InitializeSelf, so the window methods work only after initialization.
        /// </summary>
        public BreedingValidationHelper ValidationHelper { get; private set; }
      
        public IEnumerable<VOBreedingSlot> BreedingSlots { get { return _breedingSlots; } }
     
        /// <summary>
        /// Does a linear search and returns the first template whose Id matches, or null when none
        /// does.
        /// </summary>
        public VOBreedingSlotTemplate GetTemplate(string id)
        {
            foreach (var voBreedingSlotTemplate in _breedingSlotTemplates)
            {
                if (voBreedingSlotTemplate.Id == id)
                {
                    return voBreedingSlotTemplate;
                }
            }

            return null;
        }

        protected override void InitializeSelf()
        {
            // Each subscription is registered for cleanup, so it is dropped when the service is
            // deinitialized.
            AddSubscribtionForCleanup(_bus.Subscribe<ParkMessage>(OnParkReceived));
            AddSubscribtionForCleanup(_bus.Subscribe<GameEntityBuiltMessage>(OnEntityBuilt));
            AddSubscribtionForCleanup(_bus.Subscribe<UserDataReceivedMessage>(OnUserReceived));
            // The construction, factory and shop services are looked up at initialization instead
            // of being passed to the constructor, so they must already be registered with the
            // locator by then.
            _constructions = ServiceLocator.Instance.GetService<IConstructionManager>();
            _factoryManager = ServiceLocator.Instance.GetService<IFactoryManager>();
            ValidationHelper = new BreedingValidationHelper(_bus, this, _instanceManager, _userLevel, _constructions, _factoryManager, ServiceLocator.Instance.GetService<IShopManager>());
            IsInitializedSelf = true;
        }

        private void OnUserReceived(UserDataReceivedMessage obj)
        {
            // Copies the incoming slots into a new list, so the locked placeholders added next do
            // not change the user data's own collection.
            _breedingSlots = new List<VOBreedingSlot>(obj.UserData.BreedingSlots);
            // Needs the slot templates to be loaded already; a null template list would make the
            // foreach there throw.
            AddLockedBreedingSlots();
        }

        private void AddLockedBreedingSlots()
        {
            foreach (VOBreedingSlotTemplate template in _breedingSlotTemplates)
            {
                // A template counts as covered when any slot has its TemplateId; for example, with
                // templates A, B and C and user slots for A only, locked slots with fresh ids are
                // added for B and C.
                VOBreedingSlot slot = _breedingSlots.FirstOrDefault(e => e.TemplateId == template.Id);
                if (slot == null)
                {
                    _breedingSlots.Add(new VOBreedingSlot{Id = MongoId.CreateNew(), Locked = true, TemplateId = template.Id});
                }
            }
        }

        private void OnEntityBuilt(GameEntityBuiltMessage obj)
        {
            // Only the first module found is kept. If the lookup yields null, for an entity
            // without that module, the field stays null and the next built message tries again.
            if (_breedingBuilding == null)
            {
                _breedingBuilding = obj.GameEntity.GetModule<BreedingBuildingModule>();
            }
        }

        protected override void DeInitializeSelf()
        {
            // Clears only the cached building; the slot lists stay in place until the next user
            // data message replaces them.
            _breedingBuilding = null;
        }

        private void OnParkReceived(ParkMessage msg)
        {
            // Parks other than the main park are ignored, so a visited park never supplies the
            // cached building.
            if (msg.Park.ParkType != ParkType.Main)
            {
                return;
            }
            if (_breedingBuilding == null)
            {
                // Picks the first building whose data provider reports the breeding type; if there
                // is none, the field stays null until a later park message or a built entity
                // supplies it.
                GameEntity entity = _instanceManager.Main.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.BUILDINGS).FirstOrDefault(b => b.GetModule<BuildingDataProvider>().BuildingType == BuildingType.BREEDING);
                if (entity != null)
                {
                    _breedingBuilding = entity.GetModule<BreedingBuildingModule>();
                }
            }
        }

        public void ShowBreedingSlotsWindow(VOBreedingSlot selectedSlot = null)
        {
            // Passes no enclosure, so only the general breeding conditions are checked; any
            // failure reason is shown as a popup instead of the window.
            BreedingImpossibleReason reason = ValidationHelper.IsBreedingPossible(null);
            if(reason == BreedingImpossibleReason.None)
            {
                Scripts.BreedingSlotsWindowAction action = new Scripts.BreedingSlotsWindowAction(selectedSlot);
                _bus.Publish(new Navigate(this, typeof(Scripts.BreedingSlotsWindow), NavigateAction.Show, WindowMode.ShowOverlay | WindowMode.ShowBalance, action));
            }
            else
            {
                ValidationHelper.ShowReasonPopup(reason, null);
            }
        }

        public void ShowBreedingWindow(EnclosureDataProvider targetEnclosure, VOBreedingSlot targetSlot)
        {
            // Checks the conditions for this enclosure; the reason popup gets the same enclosure
            // so it can refer to it.
            BreedingImpossibleReason reason = ValidationHelper.IsBreedingPossible(targetEnclosure);
            if (reason == BreedingImpossibleReason.None)
            {
                Scripts.BreedingWindowAction action = new Scripts.BreedingWindowAction(targetEnclosure, targetSlot);
                _bus.Publish(new Navigate(this, typeof(Scripts.BreedingWindow), NavigateAction.Show, WindowMode.ShowOverlay | WindowMode.ShowBalance, action));
            }
            else
            {
                ValidationHelper.ShowReasonPopup(reason, targetEnclosure);
            }
        }

        public void StartBreeding(EnclosureDataProvider enclosure, AnimalDataProvider male, AnimalDataProvider female, VOBreedingSlot slot)
        {
            StartBreedingRequest request = new StartBreedingRequest(enclosure, male, female, slot);
            // The push notification is scheduled only after the payment request succeeds and the
            // player has enabled breeding notifications.
            bool success = _payment.ExecuteRequest(request);
            if (success && _settings.Settings.NotificationBreedingCompleteEnabled)
            {
                IProductTemplate template = _constructions.GetPlanForObject(male.Template.Id).ProductTemplate;
                // Fires the male's breeding duration from now and is keyed by the slot id, so
                // AccelerateBreeding can cancel it for the same slot.
                _pnManager.SendNotification(PushNotificationType.BreedingFinished, Loca.Get("push_notification_breeding_finished_title"), Loca.Get("push_notification_breeding_finished_content", "animalName", ProductUtils.GetTranslation(template.Id)), EpochTime.FromDelta(male.Template.BreedingDuration).DateTime, slot.Id);
            }
        }

        public ITemplateRequest GetRequest()
        {
            // Asks for the slot templates under the "breeding"/"getSlots" pair; the result lands
            // in OnGetBreedingSlotsResult whether it came from cache or not.
            var request = new TemplateRequest<List<VOBreedingSlotTemplate>>(OnGetBreedingSlotsResult, "breeding", "getSlots");
            return request;
        }

        private void OnGetBreedingSlotsResult(List<VOBreedingSlotTemplate> result, bool loadedFromCache)
        {
            _breedingSlotTemplates = result;
        }

        public void RefreshAnimalCooldown(AnimalDataProvider animal)
        {
            RefreshAnimalRequest request = new RefreshAnimalRequest(animal);
            string titel = Loca.Get("refresh_animal_cooldown_title");
            string text = Loca.Get("refresh_animal_cooldown_text");
            request.ShowConfirmationPopup(titel, text, not => { _payment.ExecuteRequest(request); }, buttonImage: "alert_button_yes");
        }

        public void UseDefaultFodder(VOBreedingSlot slot)
        {
            UseBreedingFodderRequest request = new UseBreedingFodderRequest(slot);
            string titel = Loca.Get("use_breeding_fodder_title");
            // Works out the chance with and without default fodder by setting the flag for a
            // moment and then clearing it, so the slot keeps its state while the popup shows both
            // numbers.
            int currentChance = GetBreedingChance(slot.CurrentBreeding);
            slot.CurrentBreeding.DefaultFodderUsed = true;
            int buffedChance = GetBreedingChance(slot.CurrentBreeding);
            slot.CurrentBreeding.DefaultFodderUsed = false;
            string text = Loca.Get("use_breeding_fodder_text", "base_chance", currentChance.ToString(), "buffed_chance", buffedChance.ToString());
            request.ShowConfirmationPopup(titel, text, not => { _payment.ExecuteRequest(request); }, buttonImage: "alert_button_yes");
        }

        public void UsePremiumFodder(VOBreedingSlot slot)
        {
            UseBreedingFodderRequest request = new UseBreedingFodderRequest(slot, true);
            string titel = Loca.Get("use_premium_breeding_fodder_title");
            float premiumFactor = Const.Get("breeding_premium_fodder_factor");
            // Previews the chance with one more premium fodder by raising the count by one,
            // reading the chance, and lowering it again before the popup shows.
            int currentChance = GetBreedingChance(slot.CurrentBreeding);
            slot.CurrentBreeding.UsedPremiumFodderAmount +=1;
            int buffedChance = GetBreedingChance(slot.CurrentBreeding);
            slot.CurrentBreeding.UsedPremiumFodderAmount -= 1;
            string text = Loca.Get("use_breeding_fodder_text", "base_chance", currentChance.ToString(), "buffed_chance", buffedChance.ToString());
            request.ShowConfirmationPopup(titel, text, not => { _payment.ExecuteRequest(request); }, buttonImage: "alert_button_yes");
        }

        public void AccelerateBreeding(VOBreedingSlot slot)
        {
            AccelerateBreedingRequest request = new AccelerateBreedingRequest(slot);
            string titel = Loca.Get("accelerate_breeding_title");
            string text = Loca.Get("accelerate_breeding_text");
            // Only when payment succeeds is the scheduled notification cancelled and the breeding
            // finished at once through FinishBreeding.
            request.ShowConfirmationPopup(titel, text, not => { if(_payment.ExecuteRequest(request)) {_pnManager.CancelNotification(PushNotificationType.BreedingFinished, slot.Id); FinishBreeding(slot); } }, "icon_fast_forward", buttonImage: "alert_button_yes");
        }

        public void FinishBreeding(VOBreedingSlot slot)
        {
            // Draws the outcome from the stored random value of the process, so the result is
            // fixed by the breeding data and not rolled here.
            int random = GetBreedingRandom(slot.CurrentBreeding);
            var animal1 = _instanceManager.Current.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.ANIMALS).First(e => e.GetModule<AnimalDataProvider>().Id == slot.CurrentBreeding.MaleId);
            // Only the part of the statistic above 100 counts; a value of 115 gives a bonus of 15,
            // and anything up to 100 gives 0.
            int breedingBonus = Math.Max(0, (int) _statistics.GetStatValue(animal1.GetModule<AnimalDataProvider>().Template.Id + "_breeding_bonus") - 100);
            // Succeeds when the roll is at most chance plus bonus; with a chance of 40, a bonus of
            // 15 and a roll of 50, 50 <= 55 succeeds. Since the chance is capped at 100 but the
            // bonus is not, the total can go above 100.
            if (random <= GetBreedingChance(slot.CurrentBreeding) + breedingBonus)
            {
                EnclosureContainerModule enclosure = animal1.GetModule <IEnclosureObjectModule>().EnclosureEntity.GetModule <EnclosureContainerModule>();
                IProductTemplate template = _constructions.GetPlanForObject(animal1.GetModule<AnimalDataProvider>().Template.Id).ProductTemplate;
                // Creates the offspring from the male's template and hands it to the success
                // command together with the owner of the male's enclosure.
                var newAnimal = _factoryManager.CreateNewEntityAndAdd(animal1.GetModule<AnimalDataProvider>().Template.Id, typeof (VOAnimal));
                BreedingSucceededCommand command = new BreedingSucceededCommand(slot, template, newAnimal.GetModule<AnimalDataProvider>(), enclosure.Owner);
                command.Execute();
                // On success the command runs first and the current window closes after it; on
                // failure the window closes first and then the failure command runs.
                if (_navigator.CurrentNavigate != null)
                {
                    _bus.Publish(new Navigate(this, _navigator.CurrentNavigate.ScreenType, NavigateAction.Close, WindowMode.ShowOverlay, null));
                }
            }
            else
            {
                if (_navigator.CurrentNavigate != null)
                {
                    _bus.Publish(new Navigate(this, _navigator.CurrentNavigate.ScreenType, NavigateAction.Close, WindowMode.ShowOverlay, null));
                }
                // The failure command gets the chance without the statistics bonus.
                BreedingFailedCommand command = new BreedingFailedCommand(slot, GetBreedingChance(slot.CurrentBreeding));
                command.Execute();
            }
        }

        public void CleanUpBreeding(VOBreedingSlot slot)
        {
            // Uses the main park's entities, unlike FinishBreeding and GetBaseBreedingChance,
            // which use the current instance. First throws if either parent is not found.
            var animals = _instanceManager.Main.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.ANIMALS);
            var animal1 = animals.First(e => e.GetModule<AnimalDataProvider>().Id == slot.CurrentBreeding.MaleId);
            var animal2 = animals.First(e => e.GetModule<AnimalDataProvider>().Id == slot.CurrentBreeding.FemaleId);
            VOAnimalTemplate template = animal1.GetModule<AnimalDataProvider>().Template;
            // Both parents and the slot get the same cooldown, taken from the male's template and
            // counted from now.
            animal1.GetModule<AnimalDataProvider>().Data.BreedingCooldown = EpochTime.FromDelta(template.BreedingCooldown);
            animal2.GetModule<AnimalDataProvider>().Data.BreedingCooldown = EpochTime.FromDelta(template.BreedingCooldown);
            slot.CleaningTime = EpochTime.FromDelta(template.BreedingCooldown);
            slot.CurrentBreeding = null;
            // Clearing CurrentBreeding frees the slot; the message tells listeners that the slot
            // list changed.
            _bus.Publish(new BreedingSlotsChangedMessage(this));
        }

        private int GetBreedingRandom(VOBreedingProcess breeding)
        {
            // Values up to 100 are already a roll and are returned unchanged.
            if (breeding.Random <= 100)
            {
                return breeding.Random;
            }
            // Larger values are XORed with the constant and shifted right by three bits to get the
            // roll.
            int rand = breeding.Random ^ 16781569;
            rand >>= 3;
            return rand;
        }

        public int GetBaseBreedingChance(VOBreedingProcess breeding)
        {
            // The base chance is the male's template chance; First throws if the male is not among
            // the current instance's animals.
            var male = _instanceManager.Current.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.ANIMALS).First(e => e.GetModule<AnimalDataProvider>().Id == breeding.MaleId);
            return male.GetModule<AnimalDataProvider>().Template.BreedingChance;
        }

        public int GetBreedingChance(VOBreedingProcess breeding)
        {
            int chance = GetBaseBreedingChance(breeding);
            int factor = 1;
            // With no fodder the factor stays 1. Both together give the default factor plus the
            // premium factor times the count, minus one; with a default of 2, a premium of 3 and
            // two premium uses that is 2 + 6 - 1 = 7, so a base of 10 gives 70.
            if (breeding.DefaultFodderUsed && breeding.UsedPremiumFodderAmount > 0)
            {
                factor = (int) Const.Get("breeding_default_fodder_factor") + (int) Const.Get("breeding_premium_fodder_factor") * breeding.UsedPremiumFodderAmount-1;
            }
            else if (breeding.DefaultFodderUsed)
            {
                factor = (int)Const.Get("breeding_default_fodder_factor");
            }
            else if (breeding.UsedPremiumFodderAmount > 0)
            {
                // With premium fodder only, the factor grows with each use; three uses at a factor
                // of 3 give 9, so a base of 15 gives 135, capped to 100.
                factor = breeding.UsedPremiumFodderAmount * (int)Const.Get("breeding_premium_fodder_factor");
            }

            return Math.Min(100, chance * factor);
        }

        public void AccelerateCleaning(VOBreedingSlot slot)
        {
            RefreshBreedingSlotRequest request = new RefreshBreedingSlotRequest(slot);
            string titel = Loca.Get("accelerate_breeding_slot_cleaning_title");
            string text = Loca.Get("accelerate_breeding_slot_cleaning_text");
            // Confirming runs the request to clear the slot's cleaning time for payment.
            request.ShowConfirmationPopup(titel, text, not => { _payment.ExecuteRequest(request); }, "icon_fast_forward", buttonImage: "alert_button_yes");
        }

        public void UnlockBreedingSlot(VOBreedingSlot slot)
        {
            // Both the template and the price are resolved when the popup is set up, so the price
            // reflects the player's level at that moment.
            UnlockBreedingSlotRequest request = new UnlockBreedingSlotRequest(slot, GetTemplate(slot.TemplateId), GetSlotPrice(slot));
            string titel = Loca.Get("unlock_breeding_slot_title");
            string text = Loca.Get("unlock_breeding_slot_text");
            request.ShowConfirmationPopup(titel, text, not => { _payment.ExecuteRequest(request); }, buttonImage: "alert_button_yes");
        }

        public bool IsAnimalBreeding(MongoId animalID)
        {
            // Compares the id as a string against both parents of each active breeding; slots
            // without a current breeding are skipped.
            return _breedingSlots.Any(x => x.CurrentBreeding != null && (x.CurrentBreeding.FemaleId == (string) animalID || x.CurrentBreeding.MaleId == (string) animalID));
        }

        public IBasePrice GetSlotPrice(VOBreedingSlot slot)
        {
            VOBreedingSlotTemplate template = GetTemplate(slot.TemplateId);
            var basePrice = (VOPrice) template.UnlockPrice;
            // At or above the template's minimum level the player pays the plain unlock price.
            if (_userLevel.Level.Level >= template.MinLevel)
            {
                return basePrice;
            }
            // Below it, each missing level adds the constant factor; at MinLevel 10, player level
            // 7 and a factor of 50, the price rises by 3 * 50 = 150 in the same currency.
            uint diff = (uint) (template.MinLevel - _userLevel.Level.Level);
            return new VOPrice(basePrice.Amount + diff * (uint) Const.Get("breeding_slot_level_difference_factor"), basePrice.Currency);
        }
    }
}
