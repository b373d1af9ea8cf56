/*
 * Decides whether breeding can start, and turns the outcome into player-facing text, popups and
 * shop navigation. IsBreedingPossible runs an ordered chain of checks and returns the first
 * BreedingImpossibleReason that fails. The checks read the park's entities, the enclosure's
 * contents and the breeding manager's slots. GetImpossibleReasonText, ShowReasonPopup and
 * ExecuteReasonAction each take such a reason and respond to it: text comes from Loca.Get keys,
 * and popups and navigation go out through the message bus. GetLair finds the lair template for an
 * enclosure's type. The injected services are held in fields and read on every call, and the class
 * keeps no other state.
 */
using System;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.EnclosureObjects;
using GalsaNia.Quatatia.Modules.EnclosureObjects.Breeding;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Shop;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Modules.Shop.Scripts;
using GalsaNia.Quatatia.Modules.Upgrades;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User.Level;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;
using UnityEngine;
using GalsaNia.Scripts.UI;

namespace GalsaNia.Quatatia.Modules.Breeding
{
    public class BreedingValidationHelper
    {
        /// <summary>
        /// Every popup and every shop navigation in this class is published through this bus.
        /// </summary>
        private IMessageBus _bus;
        private IInstanceManager _instanceManager;
        private IUserLevelProvider _userLevel;
        private IConstructionManager _constructions;
        private IFactoryManager _factoryManager;
        private IBreedingManager _breedingManager;
        private IShopManager _shop;

        public BreedingValidationHelper(IMessageBus bus, IBreedingManager breedingManager, IInstanceManager instanceManager, IUserLevelProvider userLevel, IConstructionManager constructions, IFactoryManager factoryManager, IShopManager shop)
        {
            this._bus = bus;
            this._instanceManager = instanceManager;
            this._userLevel = userLevel;
            this._constructions = constructions;
            this._factoryManager = factoryManager;
            this._breedingManager = breedingManager;
            this._shop = shop;
        }

        /// <summary>
        /// The checks run in a fixed order and the first failure wins: breeding building, lair,
        /// animals, lair upgrade stage, an adult pair, then a free slot. Without an enclosure only
        /// the building check runs, so a park with a finished breeding building returns None.
        /// Example: an enclosure with neither a lair nor animals yields NoLair, because the lair is
        /// checked first.
        /// </summary>
        public BreedingImpossibleReason IsBreedingPossible(EnclosureDataProvider dataProvider = null)
        {

            // A breeding building counts only once construction has finished; one still under
            // construction is treated as absent.
            var buildingProduct = this._instanceManager.Main.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.BUILDINGS).FirstOrDefault(e => e.GetModule<BuildingDataProvider>().BuildingType == BuildingType.BREEDING && !e.GetModule<BuildingDataProvider>().UnderConstruction);
            if (buildingProduct == null)
            {
                return BreedingImpossibleReason.NoBreedingBuilding;
            }

            if (dataProvider != null)
            {
                GameEntity lair = dataProvider.Owner.GetModule<EnclosureContainerModule>().GetContainedObjectsByModule<LairModule>().FirstOrDefault();
                if (lair == null)
                {
                    return BreedingImpossibleReason.NoLair;
                }
                // animals is a deferred query, so each later FirstOrDefault and Any enumerates the
                // enclosure's contents again.
                var animals = dataProvider.Owner.GetModule<EnclosureContainerModule>().GetContainedObjectsByModule<AnimalDataProvider>().Select(e => e.GetModule<AnimalDataProvider>());
                var animal = animals.FirstOrDefault();

                if (animal == null)
                {
                    return BreedingImpossibleReason.NoAnimals;
                }

                // The first animal's template sets the lair stage required for the whole
                // enclosure. Example: a RequiredLairLevel of 2 with the lair at stage 1 returns
                // NoLairUpgrade, while stage 2 or higher passes.
                var importantLairUpgrade = animal.Template.RequiredLairLevel;
                var lairUpgrade = lair.GetModule<UpgradeModule>().CurrentStage;
                if (lairUpgrade < importantLairUpgrade)
                {
                    return BreedingImpossibleReason.NoLairUpgrade;
                }

                // An animal counts as adult when it has no AdultTime or its remaining seconds have
                // reached zero. Breeding needs at least one adult male and one adult female, and
                // animals present without such a pair also report NoAnimals.
                var canBreed = animals.Any(e => e.Data.Gender == Gender.Male && (e.Data.AdultTime == null || e.Data.AdultTime.GetRemainingSeconds() <= 0)) && animals.Any(e => e.Data.Gender == Gender.Female && (e.Data.AdultTime == null || e.Data.AdultTime.GetRemainingSeconds() <= 0));
                if (canBreed)
                {
                    // A slot is free when it is not locked, holds no running breeding, and has
                    // either no cleaning time or one that has run out. The slots belong to the
                    // breeding manager, not to this enclosure.
                    bool freeSlots = _breedingManager.BreedingSlots.Any(e => !e.Locked && e.CurrentBreeding == null && (e.CleaningTime == null || e.CleaningTime.GetRemainingSeconds() <= 0));
                    if (!freeSlots)
                    {
                        return BreedingImpossibleReason.NoFreeSlots;
                    }
                    else
                    {
                        return BreedingImpossibleReason.None;
                    }

                }
                else
                {
                    return BreedingImpossibleReason.NoAnimals;
                }
            }
            return BreedingImpossibleReason.None;
        }
        #region reasons popup

        /// <summary>
        /// Maps a reason to a localized string. For NoBreedingBuilding, NoLair and NoLairUpgrade,
        /// the needed player level or stage is added as a named parameter when the player's level
        /// is too low. targetEnclosure is read only in the lair cases, which fall back to a generic
        /// text when it is null.
        /// </summary>
        public string GetImpossibleReasonText(BreedingImpossibleReason reason, EnclosureDataProvider targetEnclosure)
        {
            switch (reason)
            {
                case BreedingImpossibleReason.NoAnimals:
                    {
                        return Loca.Get("breeding_impossible_reason_no_animals");
                    }
                case BreedingImpossibleReason.NoBreedingBuilding:
                    {
                        // Takes the first building template whose type is BREEDING, and First
                        // throws if the factory has none. That template's construction plan
                        // supplies a ProductShopInfo holding the minimum player level to buy it.
                        var breedingBuildingBase = (VOBuildingTemplate)this._factoryManager.GetFactory<BuildingFactory>().GetTemplates().First(e => (e as VOBuildingTemplate).building_type == BuildingType.BREEDING);
                        var breedingBuildingMinLevelAmount = this._constructions.GetPlanForObject((string) breedingBuildingBase.Id).ProductTemplate.GetExtensionData<ProductShopInfo>().MinLevel;

                        // Parameters are passed as name/value pairs in one array. Example: at
                        // level 4 against a minimum of 6 the text gets level set to 6, while at
                        // level 6 or higher the plain text is returned.
                        return this._userLevel.Level.Level < breedingBuildingMinLevelAmount
                            ? Loca.Get("building_breeding_and_level_required_text", new string[] {"level", breedingBuildingMinLevelAmount.ToString()})
                            : Loca.Get("building_breeding_required_text");
                    }

                case BreedingImpossibleReason.NoFreeSlots:
                    {
                        return Loca.Get("breeding_impossible_reason_no_free_slots");
                    }

                case BreedingImpossibleReason.NoLair:
                    {
                        if (targetEnclosure != null)
                        {
                            // The lair template is chosen by the enclosure's type, not by any
                            // object placed in the enclosure.
                            var lairBase = GetLair(targetEnclosure);



                            var lairPlan = this._constructions.GetPlanForObject((string) lairBase.Id);
                            // Without a construction plan for the lair no minimum level is known,
                            // so the plain text is used.
                            if (lairPlan == null)
                            {

                                return Loca.Get("lair_required_text");
                            }
                            else
                            {
                                var lairMinLevelAmount =
                                    lairPlan.ProductTemplate.GetExtensionData<ProductShopInfo>().MinLevel;
                                return this._userLevel.Level.Level < lairMinLevelAmount
                                    ? Loca.Get("lair_required_min_level_text", new string[] {"level", lairMinLevelAmount.ToString()})
                                    : Loca.Get("lair_required_text");
                            }
                        }
                        return Loca.Get("lair_required_text");
                    }

                case BreedingImpossibleReason.NoLairUpgrade:
                    {
                        if (targetEnclosure != null)
                        {
                            var lairBase = GetLair(targetEnclosure);

                            // Uses the first animal, as IsBreedingPossible does, so this case
                            // expects an enclosure holding at least one animal; First throws on an
                            // empty one.
                            var animalEntity = targetEnclosure.Owner.GetModule<EnclosureContainerModule>().GetContainedObjectsByModule<AnimalDataProvider>().First();

                            var animalLairLevel = animalEntity.GetModule<AnimalDataProvider>().Template.RequiredLairLevel;
                            // The minimum player level comes from the lair template's upgrade
                            // entry whose Stage equals the required stage, not from the shop info
                            // used for placing the lair.
                            var lairMinLevelAmount = lairBase.Upgrades.First(e => e.Stage == animalLairLevel).MinLevel;

                            return this._userLevel.Level.Level < lairMinLevelAmount
                            ? Loca.Get("lair_upgrade_and_level_required_text", new string[] { "upgrade", animalLairLevel.ToString(), "level", lairMinLevelAmount.ToString() })
                            : Loca.Get("lair_upgrade_required_text", new string[] { "upgrade", animalLairLevel.ToString() });
                        }


                        // With no enclosure, neither the stage nor the level is known, so no
                        // parameters are passed.
                        return Loca.Get("lair_update_required_text");
                    }

                case BreedingImpossibleReason.None:
                    {
                        return Loca.Get("breeding_possible_text");
                    }
            }
            // Returned for any reason value not matched by a case above.
            return string.Empty;
        }

        /// <summary>
        /// Get the VOEnclosureObjectTemplate for the corresponding stage
        /// including the correct GFX
        /// </summary>
        private VOEnclosureObjectTemplate GetLair(EnclosureDataProvider targetEnclosure)
        {
            // Scans all enclosure object templates in factory order and keeps the first lair whose
            // allowed enclosure type matches the enclosure's type. It returns null when none
            // matches.
            var items = this._factoryManager.GetFactory<EnclosureObjectFactory>().GetTemplates();
            VOEnclosureObjectTemplate foundItem = null;

            foreach (var item in items)
            {
                var template = (VOEnclosureObjectTemplate)item;
                if (template.AllowedEnclosureType == targetEnclosure.Template.Type &&
                    template.Type == EnclosureObjectType.Lair)
                {
                    foundItem = template;
                    break;
                }
            }

            return foundItem;
        }

        /// <summary>
        /// Shows a simple text popup for NoAnimals, NoBreedingBuilding and NoFreeSlots only; any
        /// other reason shows nothing. Each popup carries the reason text, a title key, the orange
        /// breeding icon and a callback that opens either the shop or the breeding slots window.
        /// </summary>
        public void OldShowReasonPopup(BreedingImpossibleReason reason, EnclosureDataProvider targetEnclosure)
        {
            switch (reason)
            {
                case BreedingImpossibleReason.NoAnimals:
                    {
                        // The text is built with a null enclosure, so no enclosure-specific
                        // parameters appear.
                        var title = GetImpossibleReasonText(reason, null);
                        _bus.Publish<ShowPopupMessage>(new ShowTextMessage(this, title, Loca.Get("animals_required_title"), "icon_breeding_orange", null, false, noti => {_bus.Publish<Navigate>(new Navigate(this, typeof (ShopWindow), NavigateAction.Show, WindowMode.ShowAdvisor));}));
                        break;
                    }
                case BreedingImpossibleReason.NoBreedingBuilding:
                    {
                        var title = GetImpossibleReasonText(reason, null);
                        _bus.Publish<ShowPopupMessage>(new ShowTextMessage(this, title, Loca.Get("building_breeding_required_title"), "icon_breeding_orange", null, false, noti => {_bus.Publish<Navigate>(new Navigate(this, typeof (ShopWindow), NavigateAction.Show, WindowMode.ShowAdvisor));}));
                        break;
                    }
                case BreedingImpossibleReason.NoFreeSlots:
                    {
                        var title = GetImpossibleReasonText(reason, null);
                        _bus.Publish<ShowPopupMessage>(new ShowTextMessage(this,title, Loca.Get("breeding_impossible_reason_no_free_slots_title"), "icon_breeding_orange", null, false, noti => { this._breedingManager.ShowBreedingSlotsWindow(null);}));
                        break;
                    }
            }
        }

        /// <summary>
        /// Builds the detailed checklist popup when an enclosure is given and the reason is neither
        /// NoFreeSlots nor None. Otherwise, or when the enclosure holds no animals, it falls back
        /// to OldShowReasonPopup. Each of up to three conditions is Unlocked when met, Locked with
        /// a minimum level when the player's level is too low, and Unlockable otherwise.
        /// </summary>
        public void ShowReasonPopup(BreedingImpossibleReason reason, EnclosureDataProvider targetEnclosure)
        {
            BreedingImpossibleReasonNotificationData reasonData = new BreedingImpossibleReasonNotificationData();
            reasonData.Title =Loca.Get ("popup_breeding_impossible_title");
            if (targetEnclosure != null && reason != BreedingImpossibleReason.NoFreeSlots && reason!=BreedingImpossibleReason.None)// no slots popup is handled by the common confirm popup
            {
                var animals = targetEnclosure.Owner.GetModule<EnclosureContainerModule>().GetContainedObjectsByModule<AnimalDataProvider>().Select(e => e.GetModule<AnimalDataProvider>());
                var animal = animals.FirstOrDefault();
                if (animal == null)
                {
                    OldShowReasonPopup(reason, null);
                    return;
                }
                // The first animal's construction plan supplies the name and icon shown in the
                // popup.
                var animalProduct = this._constructions.GetPlanForObject((string) animal.Template.Id).ProductTemplate;

                reasonData.Content = Loca.Get("popup_breeding_impossible_content", new[] {"animal", animalProduct.Translation});
                int requiredUpgrade = animal.Template.RequiredLairLevel;
                reasonData.RequiredUpgrade = requiredUpgrade;//lair upgrade stage
                reasonData.Icon = animalProduct.Skin;

                string productDescription = animalProduct.DescriptionTranslation;
                // The lair template is picked by enclosure type, and its plan's shop info gives
                // the lair's minimum level for condition 2.
                var lairBase = GetLair(targetEnclosure);

                var lairPlan = this._constructions.GetPlanForObject((string)lairBase.Id);
                var lairInfo = lairPlan.ProductTemplate.GetExtensionData<ProductShopInfo>();
                reasonData.Condition01Text = Loca.Get("popup_breeding_impossible_condition01_text"); //You need an adult male and an adult female
                // Starts as Unlockable and becomes Unlocked only when an adult male and an adult
                // female are both present, using the same adult rule as IsBreedingPossible.
                reasonData.Condition01 = LevelLockState.Unlockable;

                if (animals.Any(e => e.Data.Gender == Gender.Male && (e.Data.AdultTime == null || e.Data.AdultTime.GetRemainingSeconds() <= 0)) && 
                animals.Any(e => e.Data.Gender == Gender.Female && (e.Data.AdultTime == null || e.Data.AdultTime.GetRemainingSeconds() <= 0)))
                {
                    reasonData.Condition01 = LevelLockState.Unlocked;
                }


                reasonData.Condition02Text = Loca.Get("popup_breeding_impossible_condition02_text"); // lair required
                reasonData.Condition02 = LevelLockState.Unlockable;

                GameEntity lair = targetEnclosure.Owner.GetModule<EnclosureContainerModule>().GetContainedObjectsByModule<LairModule>().FirstOrDefault();
                // A placed lair marks the condition met regardless of level. Without one, Locked
                // applies only when the lair's minimum level is above the player's. Example: a
                // minimum of 8 at level 5 gives Locked with Condition02MinLevel 8, while at level
                // 8 the condition stays Unlockable.
                if (lair !=null)
                {
                    reasonData.Condition02 = LevelLockState.Unlocked;
                }
                else if (lairInfo.MinLevel > this._userLevel.Level.Level)
                {
                    // lock right - need level
                    reasonData.Condition02MinLevel = lairInfo.MinLevel;
                    reasonData.Condition02 = LevelLockState.Locked;
                }

                // Condition 3 is set only when the animal needs a lair stage above zero; otherwise
                // its fields keep their defaults.
                if (requiredUpgrade>0)
                {

                    reasonData.Condition03Text = Loca.Get("popup_breeding_impossible_condition03_text", new[] { "stufe", requiredUpgrade.ToString() }); //req upgrade
                    reasonData.Condition03 = LevelLockState.Unlockable;
                    // Met when a lair is placed and its current stage reaches the required one, so
                    // with no lair this condition is never met.
                    if (lair != null && lair.GetModule<UpgradeModule>().CurrentStage >= requiredUpgrade)
                    {
                        reasonData.Condition03 = LevelLockState.Unlocked;
                        
                    }
                    else
                    {
                        // The upgrade entry for the required stage supplies the level gate for
                        // condition 3.
                        var lairUpgradeInfo = lairBase.Upgrades.FirstOrDefault(e => e.Stage == requiredUpgrade);
                        if (lairUpgradeInfo.MinLevel > this._userLevel.Level.Level)
                        {
                            reasonData.Condition03MinLevel = lairUpgradeInfo.MinLevel;
                            reasonData.Condition03 = LevelLockState.Locked;
                        }
                    }
                }
                    // The notification is published with an empty button array.
                    _bus.Publish<ShowPopupMessage>(new ShowPopupMessage(this, new NotificationConfig(typeof(BreedingImpossibleReasonNotification),new NotificationButton[]{},reasonData)));
            }
            else
            {
                // NoFreeSlots, None and a null enclosure land here. For None, NoLair and
                // NoLairUpgrade, OldShowReasonPopup shows nothing.
                OldShowReasonPopup(reason, null);
            }
        }

        /// <summary>
        /// Performs the follow-up for a reason without showing a popup. Missing animals, building
        /// or lair open the shop, NoFreeSlots opens the breeding slots window, and None does
        /// nothing.
        /// </summary>
        public void ExecuteReasonAction(BreedingImpossibleReason reason)
        {
            switch (reason)
            {
                case BreedingImpossibleReason.NoAnimals:
                    {
                        _bus.Publish<Navigate>(new Navigate(this, typeof (ShopWindow), NavigateAction.Show, WindowMode.ShowAdvisor));
                        break;
                    }
                case BreedingImpossibleReason.NoBreedingBuilding:
                    {
                        // The shop is filtered down to the item whose id is
                        // product_building_breeding.
                        _bus.Publish<Navigate>(new Navigate(this, typeof (ShopWindow), NavigateAction.Show, WindowMode.ShowAdvisor, new ShopWindowAction(null, items => items.Where(item => item.Id.Value.Equals("product_building_breeding")))));
                        break;
                    }
                case BreedingImpossibleReason.NoFreeSlots:
                    {
                        _breedingManager.ShowBreedingSlotsWindow(null);
                        break;
                    }
                case BreedingImpossibleReason.NoLair:
                    {
                        _bus.Publish<Navigate>(new Navigate(this, typeof (ShopWindow), NavigateAction.Show, WindowMode.ShowAdvisor));
                        break;
                    }

                case BreedingImpossibleReason.NoLairUpgrade:
                    {
                        _bus.Publish<Navigate>(new Navigate(this, typeof (ShopWindow), NavigateAction.Show, WindowMode.ShowAdvisor));
                        break;
                    }
            }
        }
        #endregion
    }
}
