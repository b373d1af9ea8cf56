/*
 * Builds ground entities and defines where they may be placed. CreateEntity assembles a
 * mesh-rendered entity on the Ground layer, positions it from the saved cell coordinates, attaches
 * the ground modules and starts it in the building state. GroundPlacableModule decides which cells
 * a ground may cover: a cell must be unlocked, hold no game object other than waste, and not
 * already carry a ground of the same template. IsCellBlocked applies that rule to a single cell,
 * and FindInvalidCells applies it to every occupied cell.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;

using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Dialogues;
using GalsaNia.Quatatia.Modules.Interaction;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.PathNetwork;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Unlocking;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Modules.Extension;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.WebServices.Batches;
using GalsaNia.Quatatia.User.Level;
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.Quatatia.Modules.Grounds
{
    public class GroundFactory : GenericFactory<VOGroundTemplate, VOGround>
    {
        IConstructionManager _constructionManager;
        /// <summary>
        /// One cell set shared by every ground this factory creates, passed to each spatial's Init.
        /// </summary>
        CellSet _groundCells;
        IInputManager _inputManager;
        IProductManager _productManager;
        IShopManager _shopManager;
        IUserLevelProvider _userLevelProvider;
        IUnlockManager _unlockManager;
        IBalanceProvider _balanceProvicer;
        IExtensionManager _extensionManager;

        public GroundFactory(IMessageBus messageBus, IBatchManager executionBatchManager, ISoundManager soundManager, 
            IDialogueManager dialogueManager, IInstanceManager instanceManager, IInputManager inputManager, 
            IShopManager shopManager, IProductManager productManager, IUserLevelProvider userLevelProvider, 
            IConstructionManager construtionManager, IUnlockManager unlockManager, IBalanceProvider balanceProvider, IExtensionManager extensionManager)
            : base(messageBus, "ground", executionBatchManager, soundManager, dialogueManager, instanceManager, unlockManager)
        {
            this._layerName = "Ground";
            // Matches the "Ground" layer name queried by GroundPlacableModule, so both must change
            // together.
            this._groundCells = new CellSet(0, 0, 4, 4, 0, 1);
            _inputManager = inputManager;
            _constructionManager = construtionManager;
            _productManager = productManager;
            _shopManager = shopManager;
            _userLevelProvider = userLevelProvider;
            _unlockManager = unlockManager;
            _balanceProvicer = balanceProvider;
            _extensionManager = extensionManager;
        }

        public override bool BuildsFromConstructionCategory(ConstructionCategory category)
        {
            // This factory serves only the Ground construction category.
            return category == ConstructionCategory.Ground;
        }
        
        #region CreateEntity
        public override GameEntity CreateEntity(VOGroundTemplate template, VOGround data, bool isNew = false)
        {
            // Data is adjusted only for newly built grounds, before anything below reads it.
            if (isNew) ModifyData(template, data);

            GameEntity groundEntity = new GameEntity();
            groundEntity.Renderer = new MeshRenderModule (_messageBus);
            // The sprite name is "ground." plus the template Id, so template Id x gives ground.x.
            groundEntity.Renderer.SpriteName = "ground." + template.Id;
            groundEntity.Renderer.Layer = _layerName;

            groundEntity.Spatial = this.CreateSpatial(groundEntity);
            // The position comes from the saved cell_x, cell_y and cell_z values.
            groundEntity.Spatial.Init((float)data.cell_x, (float)data.cell_y, _groundCells, (float)data.cell_z);
            groundEntity.Spatial.Scale = 1.0F;

            this.AddModules(groundEntity, template, data);

            // Entities start in the BUILDING state, and ModifyEntity then runs on the fully
            // assembled entity.
            groundEntity.CurrentState = GameEntityState.BUILDING;
            this.ModifyEntity(groundEntity, data);
            return groundEntity;
        }
        #endregion

        #region AddModules
        protected override void AddModules(GameEntity entity, VOGroundTemplate template, VOGround data, GameObjectDefinition gameObjectDefinition = null)
        {
            // The data provider is created first because ShopEntityModule below takes it as an
            // argument.
            GroundDataProvider dataProvider = new GroundDataProvider(entity, template, data, this._executionBatchManager, this._messageBus, this._unlockManager);
            entity.AddModule(dataProvider);
            // Material names put the "grounds." and "transitions." prefixes before the template
            // Id.
            entity.AddModule(new GroundModule { MaterialName = "grounds." + template .Id , TransitionMaterialName = "transitions." + template.Id });
            entity.AddModule(new GroundPlacableModule(entity, _instanceManager, true, _balanceProvicer, _extensionManager));
            entity.AddModule(new SpatialStatePublisherModule(_messageBus));
            entity.AddModule(new EntityPlacementModule(_inputManager, false, _messageBus, 4));
            entity.AddModule(new EntityInteractionModule(entity, _messageBus, _instanceManager, _unlockManager));
            // Nav rects are bound to the path manager of whichever park is current when the entity
            // is created.
            entity.AddModule(new NavRectEntityModule(_instanceManager.Current.PathManager, entity));
            entity.AddModule(new ShopEntityModule(dataProvider, _messageBus, _inputManager, _shopManager, _productManager, _userLevelProvider, _constructionManager, _unlockManager));
        }
        #endregion
    }

    /// <summary>
    /// Placement rules for grounds; the cell test in IsCellBlocked and FindInvalidCells must stay
    /// identical.
    /// </summary>
    class GroundPlacableModule : GenericEntityPlacableModule
    {
        public GroundPlacableModule(GameEntity entity, IInstanceManager instanceManager, bool adjustZoomToBounds, IBalanceProvider balanceProvider, IExtensionManager extensionManager) : base(entity, instanceManager, adjustZoomToBounds, balanceProvider, extensionManager) { }

		/// <summary>
		/// A cell is blocked when it is locked, when any GameObject-layer entity on it is not
		/// waste, or when a ground with the same template Id already lies there. For example, an
		/// unlocked cell holding only waste and a ground of another template is free, and Construct
		/// then replaces that ground. Every GameObject-layer entity on the cell must have an
		/// ITemplateNameProviderModule.
		/// </summary>
		public override bool IsCellBlocked(Cell cell)
		{
			var groundId = _entity.GetModule<GroundDataProvider>().Template.Id;
			return !(_extensionManager.IsPositionUnlocked(cell.X, cell.Y) && !_entity.EntityManager.GetLayerEntitiesAt(cell, "GameObject").Any(e => e.GetModule<ITemplateNameProviderModule>().GameEntityType != GameEntityTypeZoo.WASTE))
				|| _entity.EntityManager.GetLayerEntitiesAt(cell, "Ground").Any(
					e => e.GetModule<GroundDataProvider>().Template.Id == groundId
			);
		}

		/// <summary>
		/// Applies the same test to each cell the entity occupies; Where is lazy, so the checks run
		/// only when the result is enumerated.
		/// </summary>
		protected override IEnumerable<Cell> FindInvalidCells()
		{
			var groundId = _entity.GetModule<GroundDataProvider>().Template.Id;
			return _entity.Spatial.OccupiedCells.Where(
				each => !(_extensionManager.IsPositionUnlocked(each.X, each.Y) && !_entity.EntityManager.GetLayerEntitiesAt(each, "GameObject").Any(e => e.GetModule<ITemplateNameProviderModule>().GameEntityType != GameEntityTypeZoo.WASTE))
					|| _entity.EntityManager.GetLayerEntitiesAt(each, "Ground").Any(
						e => e.GetModule<GroundDataProvider>().Template.Id == groundId
				)
			);
		}
    }
}
