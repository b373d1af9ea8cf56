/*
 * Factory that builds enclosure-object entities for the enclosure-object construction category.
 * AddModules attaches placement, pin, data, animation, path-blocking, shop and action-spot modules
 * to each object. It then adds modules chosen by the template type: a feeding, cleaning or
 * playground module sharing the pin module and data provider, or lair and lair-upgrade modules.
 * The chosen type also decides which need the action-spot provider reports. ModifyData normalises
 * the record's XP factor and upgrade list.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Breeding;
using GalsaNia.Quatatia.Modules.Breeding.Modules;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Dialogues;
using GalsaNia.Quatatia.Modules.EnclosureObjects.Breeding;
using GalsaNia.Quatatia.Modules.EnclosureObjects.Cleaning;
using GalsaNia.Quatatia.Modules.EnclosureObjects.Feeding;
using GalsaNia.Quatatia.Modules.EnclosureObjects.Playing;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Enclosures.Modules;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.PushNotifications;
using GalsaNia.Quatatia.Modules.Settings;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Unlocking;
using GalsaNia.Quatatia.Modules.Upgrades;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.User.Level;
using GalsaNia.Quatatia.WebServices.Batches;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Animals.Needs;
using GalsaNia.Quatatia.Modules.Animals.Park;

namespace GalsaNia.Quatatia.Modules.EnclosureObjects
{
    public class EnclosureObjectFactory : GenericFactory<VOEnclosureObjectTemplate, VOEnclosureObject>
    {
        private IInputManager _inputManager;
        private IFactoryManager _factM;

        /// <summary>
        /// Looked up from the service locator on first use and then cached.
        /// </summary>
        private IFactoryManager _factoryManager { get { return _factM != null ? _factM : _factM = ServiceLocator.Instance.GetService<IFactoryManager>(); } }
        private IConstructionManager _constructionManager;
        private IProductManager _productManager;
        private IShopManager _shopManager;
        private IUserLevelProvider _userLevelProvider;
        private IBreedingManager _breedingManager;
        private IPaymentManager _payment;
        private IBalanceProvider _balanceProvider;
        private ISettingsManager _settingsManager;
        private IPushNotificationsManager _pushNotifications;

        public EnclosureObjectFactory(IMessageBus messageBus, IBatchManager executionBatchManager, ISoundManager soundManager,
            IDialogueManager dialogueManager, IInstanceManager instanceManager, IInputManager inputManager, IShopManager shopManager,
            IBreedingManager breedingManager, IProductManager productManager, IUserLevelProvider userLevelProvider,
            IConstructionManager constructionManager, IPaymentManager payment, IUnlockManager unlockManager, IBalanceProvider balanceProvider,
            ISettingsManager settingsManager, IPushNotificationsManager pushNotifications)
            : base(messageBus, "enclosureObject", executionBatchManager, soundManager, dialogueManager, instanceManager, unlockManager)
        {
            _inputManager = inputManager;
            _constructionManager = constructionManager;
            _productManager = productManager;
            _shopManager = shopManager;
            _userLevelProvider = userLevelProvider;
            _breedingManager = breedingManager;
            _payment = payment;
            _balanceProvider = balanceProvider;
            _settingsManager = settingsManager;
            _pushNotifications = pushNotifications;
        }

        public override bool BuildsFromConstructionCategory(ConstructionCategory category)
        {
            return category == ConstructionCategory.EnclosureObject;
        }

        protected override void AddModules(GameEntity entity, VOEnclosureObjectTemplate template, VOEnclosureObject data, GameObjectDefinition gameObjectDefinition)
        {
            // Base modules are added first, and the modules below are added in a fixed order.
            base.AddModules(entity, template, data, gameObjectDefinition);

            entity.AddModule(new EnclosureObjectPlacableModule(entity, _messageBus, _breedingManager, _balanceProvider));
            entity.AddModule(new EntityPlacementModule(_inputManager, true, _messageBus, 1));
            // One pin module per entity, handed to the type-specific module so all pins of the
            // object share it.
            PinModule pinModule = new PinModule(_messageBus, _instanceManager, PinPosition.Default);
            entity.AddModule(pinModule);
            // The data provider is built before the type-specific modules because each of them
            // takes it as a dependency.
            var dataProvider = new EnclosureObjectDataProvider(entity, template, data, _executionBatchManager, _messageBus, _unlockManger);
            entity.AddModule(dataProvider);
            entity.AddModule(new AnimationModule());
            entity.AddModule(new StagePathBlockerModule(gameObjectDefinition.Barricades));
            // Stays null for lairs and any other type, so their action-spot provider reports no
            // need.
            NeedType? needType = null;
            // Separate ifs, but a template has one type, so at most one branch runs.
            if (template.Type == EnclosureObjectType.Feeding)
            {
                entity.AddModule(new FeedingTroughModule(dataProvider, _messageBus, _factoryManager, pinModule));
                needType = NeedType.Food;
            }
            if (template.Type == EnclosureObjectType.Cleaning)
            {
                entity.AddModule(new CleaningPlaceModule(dataProvider, _messageBus, pinModule));
                needType = NeedType.Care;
            }
            if (template.Type == EnclosureObjectType.Toy)
            {
                entity.AddModule(new PlaygroundModule(dataProvider, _messageBus, pinModule));
                needType = NeedType.Play;
            }
            if (template.Type == EnclosureObjectType.Lair)
            {
                var lairModule = new LairModule(_breedingManager, dataProvider, pinModule, _messageBus);
                entity.AddModule(lairModule);
                // The upgrade module receives the record's Upgrades list, which ModifyData may
                // have replaced with an empty list.
                entity.AddModule(new LairUpgradeModule("enclosureObject", template.Upgrades, data.Upgrades, lairModule,
                                                      _messageBus, _payment, _userLevelProvider, false, _settingsManager, _constructionManager, _pushNotifications));
            }
            entity.AddModule(new ShopEntityModule(dataProvider, _messageBus, _inputManager, _shopManager, _productManager, _userLevelProvider, _constructionManager, _unlockManger));
            // Receives the need type chosen above: Food, Care or Play.
            entity.AddModule(new EnclosureObjectWorldActionSpotProviderModule(_instanceManager.Current.PathManager, needType));
        }

        protected override void ModifyData(VOEnclosureObjectTemplate template, VOEnclosureObject data)
        {
            base.ModifyData(template, data);
            // A factor of 0 would make GetXp multiply every base XP to 0; forcing 1 makes 10 base
            // XP yield 10 instead.
            if (data.XpFactor == 0)
            {
                data.XpFactor = 1;
            }
            // Whenever the template defines upgrades, the record gets a new empty list, replacing
            // any list it held.
            if (template.Upgrades != null)
            {
                data.Upgrades = new System.Collections.Generic.List<VOUpgrade>();
            }
        }
    }
}
