/*
 * Builds visitor game entities from a template name and a VisitorData object, attaching the
 * modules that give them movement, animation and behaviour. Visitors in the player's own park
 * instance get the full set: mood, purchase, waste and desire modules plus an agent with five
 * behaviours, all sharing one pin module and the same data object. In any other instance the
 * visitor gets only an agent that stays on paths, performs visitor actions and strolls. Every
 * visitor ends with an attachment module and is set active after the base modifications.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Visitors.Desires;
using GalsaNia.Quatatia.Modules.Visitors.Movement;
using GalsaNia.Quatatia.Modules.Visitors.Mood;
using GalsaNia.Quatatia.Modules.Visitors.Purchase;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Quatatia.Modules.Waste;
using GalsaNia.Quatatia.Modules.PathNetwork;
using GalsaNia.Quatatia.Modules.Attachment;
using GalsaNia.Quatatia.Resource;

namespace GalsaNia.Quatatia.Modules.Visitors
{
    public class VisitorFactory : DataEntityFactory<VisitorData>
    {
        private IVisitorDesireManager _desireManager;
        private IVisitorPurchaseManager _purchaseManager;
        private IWasteManager _wasteManager;
        private IGameObjectPool _gameObjectPool;

        public VisitorFactory(IInstanceManager instanceManager, IMessageBus messageBus, IWasteManager wasteManager, IVisitorDesireManager desireManager, IVisitorPurchaseManager purchaseManager,
            IGameObjectPool gameObjectPool)
            : base(instanceManager, messageBus)
        {
            _desireManager = desireManager;
            _purchaseManager = purchaseManager;
            _wasteManager = wasteManager;
            _layerName = "Agent";
            _gameObjectPool = gameObjectPool;
        }

        protected override void AddModules(GameEntity entity, VisitorData data)
        {
            base.AddModules(entity, data);

            PinModule pinModule = new PinModule(_messageBus, _instanceManager, PinPosition.Transform);
            entity.AddModule(pinModule);
            entity.AddModule(new VisitorMotionModule());

            AnimationModule animationModule = new AnimationModule();
            entity.AddModule(animationModule);
            entity.AddModule(new ColorSchemeModule(true));

            // The path manager of the currently loaded instance feeds every path-based behaviour
            // below.
            PathManager pathManager = _instanceManager.Current.PathManager;
            if (_instanceManager.Current.IsOwn)
            {
                // The mood module is built first because both the purchase module and the desire
                // module take it.
                VisitorMoodModule moodModule = new VisitorMoodModule(data, pinModule, animationModule);
                VisitorPurchaseModule purchaseModule = new VisitorPurchaseModule(data, pinModule, _purchaseManager, _messageBus, moodModule);

                entity.AddModule(purchaseModule);
                entity.AddModule(moodModule);

                VisitorWasteModule wasteModule = new VisitorWasteModule(_wasteManager, pinModule);
                entity.AddModule(wasteModule);

                AgentModule agentModule = new AgentModule(new StayOnPathBehaviour(pathManager), new PurchaseBehaviour(purchaseModule, _messageBus, pathManager),
                    new DropWasteBehaviour(wasteModule, _messageBus, pathManager), new VisitorActionBehaviour(pathManager), new Agents.Behaviours.StrollBehaviour(pathManager));
                // The agent module is added before the desire module, which receives it.
                entity.AddModule(agentModule);
                entity.AddModule(new VisitorDesireModule(data, pinModule, _desireManager, _messageBus, moodModule, agentModule));
            }
            else
            {
                // With no purchase or waste modules, visitors in another instance get no purchase
                // or waste-dropping behaviour and no desire module.
                AgentModule agentModule = new AgentModule(new StayOnPathBehaviour(pathManager), new VisitorActionBehaviour(pathManager), new Agents.Behaviours.StrollBehaviour(pathManager));
                entity.AddModule(agentModule);
            }

            entity.AddModule(new AttachmentModule(_gameObjectPool, _messageBus));
        }

        protected override void ModifyEntity(GameEntity entity, VisitorData data)
        {
            base.ModifyEntity(entity, data);
            // Marks the visitor active only after the base modifications have run.
            entity.CurrentState = GameEntityState.Active;
        }
    }
}
