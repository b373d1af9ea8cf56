/*
 * Builds enclosure decoration entities for the construction system. The constructor passes the
 * shared services and the key "enclosuredeco" to GenericFactory and keeps the extra managers that
 * only the decoration modules need. After the base modules, AddModules attaches a data provider, a
 * placement module, a placable module, a path blocker and a shop module. The data provider is
 * created first because the placement and shop modules take it as a constructor argument.
 * BuildsFromConstructionCategory limits the factory to the EnclosureDeco category.
 */
namespace GalsaNia.Quatatia.Modules.EnclosureDeco
{
    using GalsaNia.Core.Game.Entities;
    using GalsaNia.Core.Game.Input;
    using GalsaNia.Core.Messages;
    using GalsaNia.Quatatia.Modules.Construction;
    using GalsaNia.Quatatia.Modules.Dialogues;
    using GalsaNia.Quatatia.Modules.Enclosures;
    using GalsaNia.Quatatia.Modules.Enclosures.Modules;
    using GalsaNia.Quatatia.Modules.Items.Products;
    using GalsaNia.Quatatia.Modules.Shop;
    using GalsaNia.Quatatia.Modules.Sound;
    using GalsaNia.Quatatia.Modules.Unlocking;
    using GalsaNia.Quatatia.Park;
    using GalsaNia.Quatatia.Park.Factories;
    using GalsaNia.Quatatia.Payment;
    using GalsaNia.Quatatia.User.Level;
    using GalsaNia.Quatatia.WebServices.Batches;

    public class EnclosureDecoFactory : GenericFactory<VOEnclosureDecoTemplate, VOEnclosureDeco>
    {
        /// <summary>
        /// Kept only to be handed to the modules created in AddModules; the message bus, batch
        /// manager and unlock manager come from the base.
        /// </summary>
        private IInputManager           _inputManager;
        private IShopManager            _shopManager;
        private IProductManager         _productManager;
        private IUserLevelProvider      _userLevelProvider;
        private IConstructionManager    _constructionManager;
        private IBalanceProvider        _balanceProvider;

        public EnclosureDecoFactory(
            IMessageBus messageBus,
            IBatchManager executionBatchManager,
            ISoundManager soundManager,
            IDialogueManager dialogueManager,
            IInstanceManager instanceManager,
            IInputManager inputManager,
            IShopManager shopManager,
            IUnlockManager unlockManager,
            IProductManager productManager,
            IUserLevelProvider userLevelProvider,
            IConstructionManager constructionManager,
            IBalanceProvider balanceProvider
        ) :
        base(
            messageBus,
            "enclosuredeco",
            executionBatchManager,
            soundManager,
            dialogueManager,
            instanceManager,
            unlockManager)
        {
            _inputManager = inputManager;
            _shopManager = shopManager;
            _productManager = productManager;
            _userLevelProvider = userLevelProvider;
            _constructionManager = constructionManager;
            _balanceProvider = balanceProvider;
        }

        protected override void AddModules(GameEntity entity, VOEnclosureDecoTemplate template, VOEnclosureDeco data, GameObjectDefinition gameObjectDefinition)
        {
            base.AddModules(entity, template, data, gameObjectDefinition);

            var dataProvider = new EnclosureDecoDataProvider(entity, template, data, _executionBatchManager);
            entity.AddModule(dataProvider);

            // Created rotatable with a step size of 1; its MoveEnabled check reads the data
            // provider's EnclosureEntity.
            entity.AddModule(new EnclosureDecoPlacementModule(dataProvider, _inputManager, true, _messageBus, 1));

            // The placable module reads the allowed enclosure type and needed space back from the
            // entity's EnclosureDecoDataProvider, so the provider added above must already be on
            // the entity.
            entity.AddModule(new EnclosureDecoPlacableModule(entity, _messageBus, _balanceProvider));
            entity.AddModule(new StagePathBlockerModule());
            entity.AddModule(new ShopEntityModule(dataProvider, _messageBus, _inputManager, _shopManager, _productManager, _userLevelProvider, _constructionManager, _unlockManger));
        }

        public override bool BuildsFromConstructionCategory(ConstructionCategory category)
        {
            // Only the EnclosureDeco category maps to this factory; any other category returns
            // false.
            return category == ConstructionCategory.EnclosureDeco;
        }
    }
}
