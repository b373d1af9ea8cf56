/*
 * Builds employee game entities from VOEmployee records, choosing modules by the template's
 * EmployeeType and by whether the current park instance is the player's own. CreateEntity resolves
 * the template from employee_id and passes its Id to the base factory's overload. AddModules and
 * ModifyEntity override base factory steps. Every employee gets a pin module, an employee data
 * provider wired to that pin, and an animation module. Garbagemen, gardeners and zookeepers also
 * get motion and agent behaviours, with work behaviours only in the own instance. ModifyEntity
 * sets each entity to idle.
 */
using GalsaNia.Quatatia.Modules.PathNetwork;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Modules;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Agents.Behaviours;
using GalsaNia.Quatatia.Modules.Animals;
using GalsaNia.Quatatia.Modules.Dialogues;
using GalsaNia.Quatatia.Modules.Employees.Modules;
using GalsaNia.Quatatia.Modules.Employees.Movement;
using GalsaNia.Quatatia.Modules.Items;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Visitors;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Scripts.Motion;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.WebServices.Batches;
using UnityEngine;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Modules.Employees
{
    public class EmployeeFactory : DataEntityFactory<VOEmployee>
    {
        IBatchManager _executionBatchManager;
        IInputManager _inputManager;
        IProductManager _products;
        TemplateRepository<VOEmployeeTemplate> _templates;
        IStageManager _stageManager;
        IBalanceProvider _balanceProvider;
        /// <summary>
        /// Read through .Service when each data provider is built, unlike the services passed into
        /// the constructor.
        /// </summary>
        readonly EnsuredService<IEmployeeManager> _employeeManager = new EnsuredService<IEmployeeManager>();

        public EmployeeFactory(IInstanceManager instanceManager, IMessageBus messageBus,
            IBatchManager executionBatchManager, ISoundManager soundManager, IDialogueManager dialogueManager,
            IInputManager inputManager, IStageManager stageManager, IBalanceProvider balanceProvider )
            : base(instanceManager, messageBus)
        {
            _inputManager = inputManager;
            // The product manager comes from the global ServiceLocator rather than from a
            // constructor parameter.
            _products = ServiceLocator.Instance.GetService<IProductManager>();
            _executionBatchManager = executionBatchManager;
            _templates = new TemplateRepository<VOEmployeeTemplate>();
            // Every entity made by this factory uses the "Agent" layer name held by the base
            // factory.
            _layerName = "Agent";
            _stageManager = stageManager;
            _balanceProvider = balanceProvider;
        }

        public TemplateRepository<VOEmployeeTemplate> Templates
        {
            get { return _templates; }
        }

        public GameEntity CreateEntity(VOEmployee data)
        {
            // The template is keyed by the record's employee_id, and its Id goes to the base
            // overload together with the record.
            var template = Templates.GetTemplate(data.employee_id);
            return CreateEntity(template.Id, data);
        }

     
        protected override void AddModules(GameEntity entity, VOEmployee data)
        {
            base.AddModules(entity, data);
            // The template is looked up again here, and its EmployeeType selects the modules added
            // below.
            var template = Templates.GetTemplate(data.employee_id);

            // The pin module is created before the data provider because the provider takes it as
            // a constructor argument.
            var pinModule = new PinModule(_messageBus, _instanceManager, PinPosition.Transform);
            entity.AddModule(pinModule);

            // The current instance's IsOwn flag is passed into the provider along with the
            // template, record and pin.
            var dataProvider = new EmployeeDataProvider(entity, template, data, GameEntityTypeZoo.EMPLOYEES,
                _executionBatchManager, _messageBus, pinModule, _employeeManager.Service, _instanceManager.Current.IsOwn);

            entity.AddModule(dataProvider);

           
            // Only these three types get motion and agent modules. Any other type ends up with
            // just the pin, data provider and animation modules.
            if (template.EmployeeType == EmployeeType.Garbageman || template.EmployeeType == EmployeeType.Gardener || template.EmployeeType == EmployeeType.Zookeeper)
            {
                entity.AddModule(new VisitorMotionModule());
                var pathManager = _instanceManager.Current.PathManager;
                // In the own instance each type gets work behaviours. Elsewhere, garbagemen and
                // gardeners only stay on paths and stroll, and zookeepers get no agent module,
                // only VisitorMotionModule.
                if (_instanceManager.Current.IsOwn)
                {
                    if (template.EmployeeType == EmployeeType.Garbageman)
                    {
                        entity.AddModule(new GarbageManModule());
                        // Own-instance garbagemen pass true to StayOnPathBehaviour, as gardeners
                        // do; zookeepers and employees outside the own instance pass false.
                        entity.AddModule(new AgentModule(new StayOnPathBehaviour(pathManager, true), new CollectWasteBehaviour(pathManager), new StrollBehaviour(pathManager)));
                    }
                    else if (template.EmployeeType == EmployeeType.Gardener)
                    {
                        entity.AddModule(new GardenerModule());
                        entity.AddModule(new AgentModule(new StayOnPathBehaviour(pathManager, true), new WaterPlantsBehaviour(pathManager), new StrollBehaviour(pathManager)));
                    }
                    else if (template.EmployeeType == EmployeeType.Zookeeper)
                    {
                        // Both the zookeeper module and ZookeeperDataProvider reuse the employee
                        // data provider built above.
                        entity.AddModule(new ZookeeperModule(entity, _messageBus, false, dataProvider, _balanceProvider));
                        entity.AddModule(new ZookeeperDataProvider(dataProvider));
                        // This one stage motion module is shared by StayOnStageBehaviour and the
                        // dummy stroll behaviour.
                        var stageModule = new ZookeeperMotionModule(_stageManager);
                        entity.AddModule(stageModule);
                        var agentModule = new AgentModule(new StayOnPathBehaviour(pathManager, false), new StrollBehaviour(pathManager));
                        // Three behaviours are registered under the "enclosure" key, separate from
                        // the path-based stay and stroll behaviours given to the constructor.
                        agentModule.AddBehaviour(new StayOnStageBehaviour(stageModule), "enclosure");
                        agentModule.AddBehaviour(new ZookeeperEnclosureSweepBehaviour(), "enclosure");
                        agentModule.AddBehaviour(new DummyZookeeperStrollBehaviour(stageModule), "enclosure");
                        entity.AddModule(agentModule);

                        // A zookeeper saved with an enclosure id is registered with the enclosure
                        // whose ParkObjectDataProvider has that Id. If no enclosure matches,
                        // FirstOrDefault yields null and no registration happens.
                        if (data.EnclosureId != null)
                        {
                            var enclosure = _instanceManager.Current.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.ENCLOSURES).FirstOrDefault(e => e.GetModule<ParkObjectDataProvider>().Id == data.EnclosureId );
                            
                            if (enclosure != null)
                            {
                                enclosure.GetModule<EnclosureContainerModule>().RegisterContainedEntity(entity);
                            }
                        }
                        
                        
                    }
                }
                else
                {
                    if (template.EmployeeType == EmployeeType.Garbageman)
                        entity.AddModule(new AgentModule(new StayOnPathBehaviour(pathManager, false), new StrollBehaviour(pathManager)));
                    else if (template.EmployeeType == EmployeeType.Gardener)
                        entity.AddModule(new AgentModule(new StayOnPathBehaviour(pathManager, false), new StrollBehaviour(pathManager)));
                }
            }
            // Added for every employee type, after the type-specific modules.
            entity.AddModule(new AnimationModule());
        }

        protected override void ModifyEntity(GameEntity entity, VOEmployee data)
        {
            base.ModifyEntity(entity, data);
            // After the base modification, the state is set to Idle whatever the record holds.
            entity.CurrentState = GameEntityState.Idle;
        }
    }
}
