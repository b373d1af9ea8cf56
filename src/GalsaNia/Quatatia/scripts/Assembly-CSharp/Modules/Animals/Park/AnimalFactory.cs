/*
 * Builds animal entities from their template and saved data for the "animal" factory type, placing
 * them on the "Agent" layer. The entity gets an AnimalDataProvider, then growth, pin, placement,
 * animation, motion, feeding, play, agent and shop modules. Several of these modules share the one
 * data provider and motion module. A low-memory player preference, read once when the factory is
 * built, reduces the agent's behaviours to a smaller set.
 */
namespace GalsaNia.Quatatia.Modules.Animals.Park
{
    using LorriRix.Quatatia.Modules.Animals.Modules;
    using GalsaNia.Core.Game.Entities;
    using GalsaNia.Core.Game.Input;
    using GalsaNia.Core.Messages;
    using GalsaNia.Core.Service;
    using GalsaNia.Scripts.Motion;
    using GalsaNia.Quatatia.Modules.Agents;
    using GalsaNia.Quatatia.Modules.Agents.Behaviours;
    using GalsaNia.Quatatia.Modules.Animals.Behaviours;
    using GalsaNia.Quatatia.Modules.Animals.Modules;
    using GalsaNia.Quatatia.Modules.Animals.Needs;
    using GalsaNia.Quatatia.Modules.Animals.Needs.Play;
    using GalsaNia.Quatatia.Modules.Breeding;
    using GalsaNia.Quatatia.Modules.Construction;
    using GalsaNia.Quatatia.Modules.Dialogues;
    using GalsaNia.Quatatia.Modules.Items.Products;
    using GalsaNia.Quatatia.Modules.Shop;
    using GalsaNia.Quatatia.Modules.Sound;
    using GalsaNia.Quatatia.Modules.Unlocking;
    using GalsaNia.Quatatia.WebServices.Batches;
    using GalsaNia.Quatatia.Park;
    using GalsaNia.Quatatia.Park.EntityModules;
    using GalsaNia.Quatatia.Park.Factories;
    using GalsaNia.Quatatia.Payment;
    using GalsaNia.Quatatia.User.Level;
    using UnityEngine;

    public class AnimalFactory : GenericFactory<VOAnimalTemplate, VOAnimal>
    {
        private IConstructionManager _constructionManager;
        private IInputManager _inputManager;
        private IProductManager _productManager;
        private IShopManager _shopManager;
        private IStageManager _stageManager;
        private IUserLevelProvider _userLevelProvider;
        private IBreedingManager _breedingManager;
        private IBalanceProvider _balanceProvider;
        private bool _lowMemActive;

        public AnimalFactory(IInstanceManager instanceManager, IMessageBus messageBus, IBatchManager executionBatchManager, ISoundManager soundManager, IDialogueManager dialogueManager, IInputManager inputManager, IShopManager shopManager, IBreedingManager breedingManager, IProductManager productManager, IUserLevelProvider userLevelProvider, IConstructionManager construtionManager, IUnlockManager unlockManager, IBalanceProvider balanceProvider) : base(messageBus, "animal", executionBatchManager, soundManager, dialogueManager, instanceManager, unlockManager)
        {
            this._inputManager = inputManager;
            // The stage manager comes from the service locator rather than from a constructor
            // argument.
            this._stageManager = ServiceLocator.Instance.GetService<IStageManager>();
            this._constructionManager = construtionManager;
            this._productManager = productManager;
            this._shopManager = shopManager;
            this._userLevelProvider = userLevelProvider;
            this._breedingManager = breedingManager;
            base._layerName = "Agent";
            this._balanceProvider = balanceProvider;
            // Defaults to false when the key is absent. The stored string is read with bool.Parse,
            // so it must be "true" or "false" in any letter case. The value is not re-read later,
            // so changing the preference affects only factories created afterwards.
            this._lowMemActive = PlayerPrefs.HasKey("low_memory_active") && bool.Parse(PlayerPrefs.GetString("low_memory_active"));
        }

        public override bool BuildsFromConstructionCategory(ConstructionCategory category)
        {
            // Only the Animal construction category is built by this factory.
            return (category == ConstructionCategory.Animal);
        }

        protected override void AddModules(GameEntity entity, VOAnimalTemplate animal, VOAnimal data, GameObjectDefinition gameObjectDefinition)
        {
            // The base modules are added first, then the data provider, because the modules that
            // follow take the provider in their constructors.
            base.AddModules(entity, animal, data, gameObjectDefinition);
            AnimalDataProvider dataProvider = new AnimalDataProvider(entity, animal, data, base._messageBus, base._executionBatchManager, base._unlockManger, this._constructionManager);
            entity.AddModule(dataProvider);
            entity.AddModule(new AnimalGrowthModule(dataProvider, this._messageBus, this._breedingManager, this._unlockManger));
            entity.AddModule(new PinModule(this._messageBus, this._instanceManager, PinPosition.Transform));
            entity.AddModule(new AnimalPlacableModule(entity, this._messageBus, this._breedingManager, this._balanceProvider, this._userLevelProvider, this._productManager, this._inputManager));
            // The animation module must be added before the agent setup below, which fetches it
            // with GetModule for the state-aware behaviour.
            entity.AddModule(new AnimationModule());
            entity.AddModule(new AnimalPlacementModule(dataProvider, this._inputManager, false, this._messageBus, 1));
            // One motion instance is shared by the agent module and every behaviour that moves the
            // animal.
            AnimalMotionModule motion = new AnimalMotionModule(this._stageManager);
            entity.AddModule(motion);
            entity.AddModule(new AnimalFeedingModule(dataProvider, this._messageBus));
            // Looks up the pin module added above, so that module must be added before this line.
            entity.AddModule(new AnimalPlayModule(dataProvider, this._messageBus, this._inputManager, entity.GetModule<PinModule>()));
            if (!this._lowMemActive)
            {
                // Full mode passes five behaviours to the agent module in this order: state-aware,
                // follow trails, stay on stage, play, then stroll. The stroll behaviour gets true.
                AnimalStateAwareBehaviour stateAwareBehaviour = new AnimalStateAwareBehaviour(dataProvider, entity.GetModule<AnimationModule>());
                AnimalFollowTrailsBehaviour followTrailsBehaviour = new AnimalFollowTrailsBehaviour(dataProvider, motion);
                StayOnStageBehaviour stayOnStage = new StayOnStageBehaviour(motion);
                AnimalPlayBehaviour animalPlayBehaviour = new AnimalPlayBehaviour(dataProvider, motion);
                AnimalStrollBehaviour strollBehaviour = new AnimalStrollBehaviour(dataProvider, motion, true);
                entity.AddModule(new AnimalAgentModule(new IAgentBehaviour[] { stateAwareBehaviour, followTrailsBehaviour, stayOnStage, animalPlayBehaviour, strollBehaviour }, motion));
            }
            else
            {
                // Low-memory mode keeps only the state-aware and stroll behaviours, and the stroll
                // behaviour gets false.
                AnimalStateAwareBehaviour stateAwareBehaviour = new AnimalStateAwareBehaviour(dataProvider, entity.GetModule<AnimationModule>());
                AnimalStrollBehaviour strollBehaviour = new AnimalStrollBehaviour(dataProvider, motion, false);
                entity.AddModule(new AnimalAgentModule(new IAgentBehaviour[] { stateAwareBehaviour, strollBehaviour }, motion));
            }
            entity.AddModule(new ShopEntityModule(dataProvider, this._messageBus, this._inputManager, this._shopManager, this._productManager, this._userLevelProvider, this._constructionManager, this._unlockManger));
        }
    }
}
