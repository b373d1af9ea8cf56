/*
 * Handles placing an animal entity into an enclosure. Before placement starts, it checks whether a
 * usable enclosure exists; if none does and a suitable enclosure can be bought, it shows a yes/no
 * popup whose "yes" button starts the enclosure construction input mode. While the animal is being
 * placed, EnclosureAcceptsEntity runs every check and adds each failure to the inherited _reasons
 * list instead of stopping at the first one. On confirmation, it warns when objects in the
 * enclosure are tied to another species. On commit, it stores the enclosure id, which the breeding
 * check later compares against.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Animals.Needs;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Breeding;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Construction.Input;
using GalsaNia.Quatatia.Modules.EnclosureObjects;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User.Level;

namespace GalsaNia.Quatatia.Modules.Animals
{
    /// <summary>
    /// Represents the placement behaviour of animals.
    /// </summary>
    public class AnimalPlacableModule : ContainedEntityPlacableModule
    {
        private IBreedingManager _breedingManager;
        private AnimalDataProvider _animalDataProvider;
        /// <summary>
        /// Set by MayStartPlacement and read later by the popup's "yes" callback, so the callback
        /// uses the item found when the popup opened.
        /// </summary>
        private IShopItem _enclosureShopItem;
        private IInputManager _inputManager;
        private IProductManager _productManager;
        private IUserLevelProvider _levelProvider;
        /// <summary>
        /// Only written by FetchEnclosureShopItem, where it holds the first enclosure template
        /// whose type matches the animal's allowed enclosure type.
        /// </summary>
        private VOEnclosureTemplate _template;

        public AnimalPlacableModule(GameEntity entity, IMessageBus messageBus, IBreedingManager breedingManager, IBalanceProvider balanceProvider, IUserLevelProvider levelProvider, IProductManager productManager, IInputManager inputManager)
            : base(entity, messageBus, false, balanceProvider)
        {
            _breedingManager = breedingManager;
            _inputManager = inputManager;
            _productManager = productManager;
            _levelProvider = levelProvider;

            // Cached once here; the compatibility lambda in ValidEnclosureExists compares against
            // this cached provider's template id.
            _animalDataProvider = entity.GetModule<AnimalDataProvider>();
        }

        /// <summary>
        /// Shows a confirmation popup asking the user for buying an enclosure. Or enters
        /// the placement mode on said enclosure. 
        /// </summary>
        public override bool MayStartPlacement()
        {
            // If no enclosure exists but no purchasable shop item is found either, execution falls
            // through and placement is still allowed.
            if (!ValidEnclosureExists())
            {
                _enclosureShopItem = FetchEnclosureShopItem();
                if (_enclosureShopItem != null)
                {
                    _messageBus.Publish(new ShowTextMessage(this, Loca.Get("popup_animal_placement_no_enclosure_content"), Loca.Get("popup_animal_placement_no_enclosure_title"), string.Empty,
                        new NotificationButton(Loca.Get("alert_button_yes"), (not) => StartEnclosurePlacement(_enclosureShopItem), NotificationButtonType.Standard),
                        new NotificationButton(Loca.Get("alert_button_no"), null, NotificationButtonType.Standard)));
                    // Returning false keeps the normal placement from starting while the purchase
                    // popup is open.
                    return false;
                }
            }
            return true;
        }

        private bool ValidEnclosureExists()
        {
            AnimalDataProvider animalData = _entity.GetModule<AnimalDataProvider>();

            // An enclosure counts only if all three filters pass: its type matches the animal's
            // allowed type, it is not under construction, and it is either empty or holds this
            // same species.
            IEnumerable<GameEntity> matchingEnclosures = _entity.EntityManager
                .GetEntitiesOfType(GameEntityTypeZoo.ENCLOSURES)
                .Where(each => each.GetModule<EnclosureDataProvider>().Template.Type == animalData.Template.AllowedEnclosureType)
                .Where(each => !each.GetModule<Construction.Entities.EntityConstructionModule>().UnderConstruction)
                .Where(each =>
                    {
                        var enclosureContainer = each.GetModule<EnclosureContainerModule>();
                        // Only the first contained animal is compared, so the code relies on an
                        // enclosure holding a single species.
                        return !enclosureContainer.ContainsAnimals || enclosureContainer.GetContainedModules<AnimalDataProvider>().First().Template.Id == _animalDataProvider.Template.Id;
                    });
            return matchingEnclosures.Any();
        }

        private IShopItem FetchEnclosureShopItem()
        {
            // The first template of the required type wins; its Id is then matched against the
            // ObjectId of each enclosure shop item's construction plan.
            List<VOEnclosureTemplate> allEnclosures = ServiceLocator.Instance.GetService<IFactoryManager>().GetFactory<EnclosureFactory>().GetTemplates().Cast<VOEnclosureTemplate>().ToList();
            _template = allEnclosures.FirstOrDefault(each => each.Type == _animalDataProvider.Template.AllowedEnclosureType);
            IShopItem item = ServiceLocator.Instance.GetService<IShopManager>().GetItems().FirstOrDefault(each =>
                each.Categories.Contains(ShopCategory.Enclosure) &&
                ((each is GalsaNia.Quatatia.Modules.Items.Products.Shop.ProductShopInfo) &&
                (((each as GalsaNia.Quatatia.Modules.Items.Products.Shop.ProductShopInfo).ProductTemplate).
                GetExtensionData<IConstructionPlan>().ObjectId == _template.Id)));
            
            // A null result hides the purchase offer. This happens when no item matches, when the
            // user's level is below the item's MinLevel, or when a locked item has not been
            // manually unlocked in the warehouse.
            if(item == null || item.MinLevel > _levelProvider.Level.Level)
            {
                return null;
            }
            if(item.UnlockRequired)
            {
                IUserProduct prod = _productManager.GetWarehouse().GetProduct(item.Id);
                if (prod == null || !prod.ManuallyUnlocked)
                {
                    return null;
                }
            }
            return item;
        }

        private void StartEnclosurePlacement(IShopItem enclosureShopItem)
        {
            EntityConstructionControl control = ServiceLocator.Instance.GetService<IShopManager>().GetConstructionControle(enclosureShopItem);
            // The cell passed in is the input manager's current cell.
            CreateEntityInputMode createEnclosureMode = control.CreateConstructionInputMode(_messageBus, _inputManager.CurrentCell, false, true, true, true, 0f, true);
            _inputManager.StartInputMode(createEnclosureMode);
        }

        /// <summary>
        /// Returns true if this animal is part of a current breeding.
        /// </summary>
        private bool IsBreeding
        {
            get
            {
                AnimalDataProvider animalData = _entity.GetModule<AnimalDataProvider>();
                // Slots with no current breeding are skipped; the animal counts as breeding if its
                // id is either the male or the female of any active breeding.
                foreach (VOBreedingSlot breedingSlot in _breedingManager.BreedingSlots)
                {
                    if (breedingSlot.CurrentBreeding == null) continue;
                    if (breedingSlot.CurrentBreeding.MaleId == animalData.Id ||
                        breedingSlot.CurrentBreeding.FemaleId == animalData.Id)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// The animals prefered enclosure type
        /// </summary>
        protected override EnclosureType RequiredEnclosureType
        {
            get { return _entity.GetModule<AnimalDataProvider>().Template.AllowedEnclosureType; }
        }

        /// <summary>
        /// Extends the enclosures default behavior with animal specific checks and
        /// collects the reasons why the animal may not be placed.
        /// </summary>
        protected override bool EnclosureAcceptsEntity(EnclosureContainerModule targetEnclosure)
        {
            AnimalDataProvider animalData = _entity.GetModule<AnimalDataProvider>();
            bool placable = true;

            // check 1: Is this animal part of a breeding? if so, it has to stay in that enclosure.
            if (targetEnclosure.Owner.GetModule<EnclosureDataProvider>().Id != animalData.Data.EnclosureInstanceId && IsBreeding)
            {
                _reasons.Add(NotPlacableReason.NeededForBreeding);
                placable = false;
            }

            // check 2 : Type of enclosure and animal must match
            if (targetEnclosure.Owner.GetModule<EnclosureDataProvider>().Template.Type != animalData.Template.AllowedEnclosureType)
            {
                _reasons.Add(NotPlacableReason.GetNoEnclosureReason(animalData.Template.AllowedEnclosureType));
                placable = false;
            }

            //  Check 3: Do we have mates? If so, are these compatible with us?
            IEnumerable<GameEntity> animalsInEnclosure = targetEnclosure
                .GetContainedObjectsByModule<AnimalDataProvider>()
                .Except<GameEntity>(Enumerable.Repeat(_entity, 1));
            GameEntity roommate = animalsInEnclosure.FirstOrDefault();
            if (roommate != null)
            {
                AnimalDataProvider roommateAnimalData = roommate.GetModule<AnimalDataProvider>();
                if (roommateAnimalData.Template.Id != animalData.Template.Id)
                {
                    _reasons.Add(NotPlacableReason.WrongSpecies);
                    placable = false;
                }
            }

            // Check 4: Are there already too many roommates?
            if (MaxRoomMatesReached(animalsInEnclosure))
            {
                _reasons.Add(NotPlacableReason.TooManyRoomMates);
                placable = false;
            }

            // Check 5: has this animal enough space?
            if (!HasActualSpaceFor(targetEnclosure, animalsInEnclosure))
            {
                _reasons.Add(NotPlacableReason.NotEnoughPlace);
                placable = false;
            }

            // Check 6: is the playground the right kind?
            EnclosureObjectDataProvider playground = targetEnclosure.GetContainedModules<EnclosureObjectDataProvider>().FirstOrDefault(e => e.Template.Type == EnclosureObjectType.Toy);
            if (playground != null)
            {
                // First throws if the template has no Play need, so every animal template with a
                // toy check must define one.
                if (animalData.Template.Needs.First(n => n.NeedType == NeedType.Play).ToyIdentifier != playground.Template.Id)
                {
                    _reasons.Add(NotPlacableReason.WrongPlayground);
                    placable = false;
                }
            }
            // Every check runs before this return, so _reasons can hold several entries at once,
            // for example both WrongSpecies and NotEnoughPlace.
            return placable;
        }

        public bool MaxRoomMatesReached(IEnumerable<GameEntity> animalsInEnclosure)
        {
            // The limit is inclusive. With MaxMates 3 and three other animals already present,
            // this returns true.
            if (animalsInEnclosure.Count() >= _entity.GetModule<AnimalDataProvider>().Template.MaxMates)
            {
                return true;
            }
            return false;
        }

        public bool HasActualSpaceFor(EnclosureContainerModule targetEnclosure, IEnumerable<GameEntity> animalsInEnclosure)
        {
            int neededSpace = _entity.GetModule<AnimalDataProvider>().Template.NeededSpace;
            int actualSpace = targetEnclosure.Owner.GetModule<EnclosureDataProvider>().Data.Space;
            // Each existing animal is charged this animal's NeededSpace, not its own. Example:
            // Space 10, NeededSpace 3, two roommates gives 10 - 6 = 4, which is at least 3, so
            // there is room.
            actualSpace -= animalsInEnclosure.Count() * neededSpace;
            return actualSpace >= neededSpace;
        }

        public override void GetUserConfirmation(GalsaNia.Quatatia.Input.Scripts.PlacementConfirmed confirmed)
        {
            GameEntity enclosureEntity = GetValidContainer();
            IEnumerable<GameEntity> staffedEnclosures = enclosureEntity.GetModule<EnclosureContainerModule>().GetContainedObjectsByModule<EnclosureObjectDataProvider>();
            if (staffedEnclosures.Any(e =>
                {
                    var animalSlot = e.GetModule<EnclosureObjectDataProvider>();
                    // An object counts as conflicting only when its ChargedAnimal is set and
                    // differs from this animal's template id; empty values are ignored.
                    return !string.IsNullOrEmpty(animalSlot.Data.ChargedAnimal) && (MongoId)animalSlot.Data.ChargedAnimal != _entity.GetModule<AnimalDataProvider>().Template.Id;
                }))
            {
                _messageBus.Publish(new ShowTextMessage(this, Loca.Get("enclosure_object_animal_changes_content"), Loca.Get("enclosure_object_animal_changes_title"), string.Empty,
                    new NotificationButton(Loca.Get("alert_button_yes"), not => confirmed(true), NotificationButtonType.Standard),
                    new NotificationButton(Loca.Get("alert_button_no"), not => confirmed(false), NotificationButtonType.Standard)));
            }
            else
            {
                base.GetUserConfirmation(confirmed);
            }
        }

        public override void PlacementCommit()
        {
            // The base commit runs first, and then GetValidContainer is read again to record the
            // enclosure's id on the animal's data.
            base.PlacementCommit();
            GameEntity enclosureEntity = GetValidContainer();
            _entity.GetModule<AnimalDataProvider>().Data.EnclosureInstanceId = enclosureEntity.GetModule<EnclosureDataProvider>().Id;
        }
    }
}
