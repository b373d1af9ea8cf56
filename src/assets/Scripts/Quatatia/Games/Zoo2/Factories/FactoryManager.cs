/*
 * Builds the park's entity factories and template repositories, then routes creation and
 * definition requests to them. The constructor builds each factory through ServiceLocator and
 * registers it in up to four lookups: the entity factory list, entity type, definition type string
 * and value-object data type. Creation calls pick a factory by construction category or by data
 * type, and some of them add the result to an instance's EntityManager. Templates arrive through
 * the request from GetRequest into HandlePrototypes and are cleared again on deinitialization.
 */
using System.Collections.Generic;
using GalsaNia.Core.Application;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Util;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Decoration;
using GalsaNia.Quatatia.Modules.Dialogues;
using GalsaNia.Quatatia.Modules.EnclosureDeco;
using GalsaNia.Quatatia.Modules.EnclosureObjects;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Extension;
using GalsaNia.Quatatia.Modules.Friends.FriendVisitors;
using GalsaNia.Quatatia.Modules.Grounds;
using GalsaNia.Quatatia.Modules.Hints;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Templates;
using GalsaNia.Quatatia.Modules.Visitors;
using GalsaNia.Quatatia.Modules.Waste.Entities;
using GalsaNia.Core.Game.Input;
using GalsaNia.Quatatia.ValueObjects;

using System;
using System.Linq;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Quatatia.WebServices.Batches;
using GalsaNia.Quatatia.WebServices.DataTransfer;

namespace GalsaNia.Quatatia.Games.Zoo2
{
    public class FactoryManager : InitializableService, IInitializableFactoryManager, IFactoryManager, IGameObjectDefinitionRepositoryManager, ITemplateRequester
    {
        /// <summary>
        /// Holds only the factories registered by the three-argument CreateFactory plus the ground
        /// factory. Construction-category lookup and the Factories property see nothing else.
        /// </summary>
        private readonly List<IQuataTiaEntityFactory> _factories = new List<IQuataTiaEntityFactory>();
        private readonly Dictionary<GameEntityType, IQuataTiaEntityFactory> _factoriesByGameEntityType = new Dictionary<GameEntityType, IQuataTiaEntityFactory>();
        /// <summary>
        /// Keyed by the GAME_OBJECT_TYPE_ strings. The ground factory is not entered here, so
        /// definition lookups and GetFactory&lt;T&gt; cannot reach it.
        /// </summary>
        private readonly Dictionary<string, IGameObjectDefinitionRepository> _factoriesByGameObjectDefinitionType = new Dictionary<string, IGameObjectDefinitionRepository>();
        /// <summary>
        /// Matches on the exact runtime type of the data object, so a subclass of a registered VO
        /// type finds no entry.
        /// </summary>
        private readonly Dictionary<Type, IQuataTiaEntityFactory> _factoriesByDataType = new Dictionary<Type, IQuataTiaEntityFactory>();

        private AnimalFactory _animalFactory;
        private DecorationFactory _decoFactory;
        private EnclosureFactory _enclosureFactory;
        private BuildingFactory _buildingsFactory;
        private EnclosureObjectFactory _enclosureObjectFactory;
        private EnclosureDecoFactory _enclosureDecoFactory;
        private GroundFactory _groundFactory;
        private VisitorFactory _visitorFactory;
        private EmployeeFactory _employeeFactory;
        private WasteFactory _wasteFactory;
        private SimpleEntityFactory _simpleEntityFactory;
        private AdvisorFactory _advisorFactory;
        private FriendVisitorFactory _friendVisitorFactory;

        private readonly IInstanceManager _instanceManager;
        private readonly IBatchManager _executionBatchManager;
        private readonly ISoundManager _soundManager;
        private readonly ICoroutineStarter _coroutineStarter;
        private readonly IProductManager _productManager;
        private readonly IInputManager _inputManager;
        private readonly IDialogueManager _dialogueManager;
        private readonly IExtensionManager _extensions;

        /// <summary>
        /// The factories are built during construction, so ServiceLocator must already be able to
        /// build every factory type by the time this manager is created.
        /// </summary>
        public FactoryManager(IMessageBus messageBus, IInstanceManager instanceManager, IProductManager productManager, IBatchManager executionBatchManager, ISoundManager soundManager, ICoroutineStarter coroutineStarter, IInputManager inputManager, IDialogueManager dialogueManager, IExtensionManager extensions) : base(messageBus)
        {
            _instanceManager = instanceManager;
            _productManager = productManager;
            _executionBatchManager = executionBatchManager;
            _soundManager = soundManager;
            _coroutineStarter = coroutineStarter;
            _inputManager = inputManager;
            _dialogueManager = dialogueManager;
            _extensions = extensions;

            CreateFactories();
        }

        public static string GAME_OBJECT_TYPE_ANIMAL = "animal";
        public static string GAME_OBJECT_TYPE_DECORATION = "decoration";
        public static string GAME_OBJECT_TYPE_ENCLOSURE = "enclosure";
        public static string GAME_OBJECT_TYPE_BUILDING = "building";
        public static string GAME_OBJECT_TYPE_ENCLOSURE_OBJECT = "enclosureobject";
        public static string GAME_OBJECT_TYPE_ENCLOSURE_DECO = "enclosuredeco";
        public static string GAME_OBJECT_TYPE_VISITOR = "visitor";
        public static string GAME_OBJECT_TYPE_EMPLOYEE = "employee";
        public static string GAME_OBJECT_TYPE_WASTE = "waste";
        public static string GAME_OBJECT_TYPE_ADVISOR = "advisor";
        public static string GAME_OBJECT_TYPE_SIMPLE_OBJECT = "simpleobject";
        public static string GAME_OBJECT_TYPE_FRIEND_VISITOR = "friendvisitor";

        public IEnumerable<IQuataTiaEntityFactory> Factories
        {
            get
            {
                return _factories;
            }
        }

        /// <summary>
        /// Registers the repository only under its object type string. It is not added to the
        /// entity list, the entity-type map or the data-type map. Assigning through the indexer
        /// means a second registration for the same string replaces the first instead of throwing.
        /// </summary>
        private T CreateFactory<T>(string objectType) where T : IGameObjectDefinitionRepository
        {
            var result = ServiceLocator.Instance.BuildInstance<T>();
            _factoriesByGameObjectDefinitionType[objectType] = result;

            return result;
        }

        /// <summary>
        /// Registers an entity factory in every lookup. The data-type entry is skipped when
        /// dataType is null.
        /// </summary>
        private T CreateFactory<T>(GameEntityType entityType, string objectType, Type dataType = null) where T : IQuataTiaEntityFactory, IGameObjectDefinitionRepository
        {
            var result = ServiceLocator.Instance.BuildInstance<T>();
            _factories.Add(result);
            _factoriesByGameEntityType[entityType] = result;
            _factoriesByGameObjectDefinitionType[objectType] = result;
            if(dataType != null)
            {
                _factoriesByDataType[dataType] = result;
            }

            return result;
        }

        private void CreateFactories()
        {
            _animalFactory = CreateFactory<AnimalFactory>(GameEntityTypeZoo.ANIMALS, GAME_OBJECT_TYPE_ANIMAL, typeof(VOAnimal));
            _decoFactory = CreateFactory<DecorationFactory>(GameEntityTypeZoo.DECORATIONS, GAME_OBJECT_TYPE_DECORATION, typeof(VODecoration));
            _enclosureFactory = CreateFactory<EnclosureFactory>(GameEntityTypeZoo.ENCLOSURES, GAME_OBJECT_TYPE_ENCLOSURE, typeof(VOEnclosure));
            _buildingsFactory = CreateFactory<BuildingFactory>(GameEntityTypeZoo.BUILDINGS, GAME_OBJECT_TYPE_BUILDING, typeof(VOBuilding));
            _enclosureObjectFactory = CreateFactory<EnclosureObjectFactory>(GameEntityTypeZoo.ENCLOSURE_OBJECTS, GAME_OBJECT_TYPE_ENCLOSURE_OBJECT, typeof(VOEnclosureObject));
            _enclosureDecoFactory = CreateFactory<EnclosureDecoFactory>(GameEntityTypeZoo.ENCLOSURE_DECO, GAME_OBJECT_TYPE_ENCLOSURE_DECO, typeof(VOEnclosureDeco));
            // Ground is registered by hand in the entity list, the entity-type map and the
            // data-type map, but gets no definition type string.
            _groundFactory = ServiceLocator.Instance.BuildInstance<GroundFactory>();
            _factories.Add(_groundFactory);
            _factoriesByGameEntityType[GameEntityTypeZoo.GROUNDS] = _groundFactory;
			_factoriesByDataType[typeof(VOGround)] = _groundFactory;

            // These six are definition repositories only. Neither CreateEntity nor a construction
            // plan reaches them here; callers get them through GetFactory<T> or the definition
            // methods.
            _visitorFactory = CreateFactory<VisitorFactory>(GAME_OBJECT_TYPE_VISITOR);
            _advisorFactory = CreateFactory<AdvisorFactory>(GAME_OBJECT_TYPE_ADVISOR);
            _employeeFactory = CreateFactory<EmployeeFactory>(GAME_OBJECT_TYPE_EMPLOYEE);
            _wasteFactory = CreateFactory<WasteFactory>(GAME_OBJECT_TYPE_WASTE);
            _simpleEntityFactory = CreateFactory<SimpleEntityFactory>(GAME_OBJECT_TYPE_SIMPLE_OBJECT);
            _friendVisitorFactory = CreateFactory<FriendVisitorFactory>(GAME_OBJECT_TYPE_FRIEND_VISITOR);
        }

        /// <summary>
        /// Returns null when no factory claims the plan's category. Otherwise the entity is added
        /// to the Main instance's EntityManager, whereas CreateEntityAndAdd and
        /// CreateNewEntityAndAdd use Current.
        /// </summary>
        public GameEntity CreateNewEntityFromPlan(IConstructionPlan plan, VOParkObject data = null)
        {
            var factory = GetFactoryByConstructionCategory(plan.Category);
            if (factory == null)
            {
                return null;
            }

            GameEntity result = factory.CreateNewEntityByTemplateId(plan.ObjectId);
            if (result != null)
            {
                _instanceManager.Main.EntityManager.AddEntity(result);
            }

            return result;
        }

        /// <summary>
        /// Asks each entity factory, in registration order, whether it builds the category. If two
        /// factories accept the same category, the one created earlier in CreateFactories wins.
        /// </summary>
        private IQuataTiaEntityFactory GetFactoryByConstructionCategory(ConstructionCategory category)
        {
            return _factories.FirstOrDefault(f =>
            {
                return f.BuildsFromConstructionCategory(category);
            });
        }

        /// <summary>
        /// Selects the factory the same way as CreateNewEntityFromPlan, but only looks up the
        /// template for the plan's object id and builds nothing.
        /// </summary>
        public VOParkObjectTemplate GetTemplateByPlan(IConstructionPlan plan)
        {
            var factory = GetFactoryByConstructionCategory(plan.Category);
            if (factory == null)
            {
                return null;
            }

            return factory.GetTemplate(plan.ObjectId);
        }

        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException when the data's runtime type has no
        /// registered factory. For example, a VOAnimal goes to the animal factory, while data of an
        /// unregistered type fails here. Null data throws at GetType.
        /// </summary>
        public GameEntity CreateEntity(VOParkObject data)
        {
            var factory = _factoriesByDataType[data.GetType()];
            return factory.CreateEntity(data);
        }

        /// <summary>
        /// Unlike CreateEntity, a null entity is returned without being added.
        /// </summary>
        public GameEntity CreateEntityAndAdd(VOParkObject data)
        {
            var entity = CreateEntity(data);
            if (entity != null)
            {
                _instanceManager.Current.EntityManager.AddEntity(entity);
            }

            return entity;
        }

        /// <summary>
        /// The data type must be one of the VO types registered in CreateFactories, or the indexer
        /// throws. A non-null result is added to the Current instance.
        /// </summary>
        public GameEntity CreateNewEntityAndAdd(string templateId, Type dataType)
        {
            var entity = _factoriesByDataType[dataType].CreateNewEntityByTemplateId(templateId);
            if (entity != null)
            {
                _instanceManager.Current.EntityManager.AddEntity(entity);
            }

            return entity;
        }

        /// <summary>
        /// Uses the same lookup as CreateNewEntityAndAdd but does not add the entity to any
        /// EntityManager.
        /// </summary>
        public GameEntity CreateNewEntity(string templateId, Type dataType)
        {
            var entity = _factoriesByDataType[dataType].CreateNewEntityByTemplateId(templateId);

            return entity;
        }

        /// <summary>
        /// The request names the "park" service's "getGamePrototypes" call and routes its response
        /// to HandlePrototypes.
        /// </summary>
        public ITemplateRequest GetRequest()
        {
            return new TemplateRequest<GetGamePrototypesResponse>(HandlePrototypes, "park", "getGamePrototypes");
        }

        /// <summary>
        /// Fills the templates of the seven data-typed factories and the employee factory from the
        /// matching response lists. The remaining repositories get nothing from this response, and
        /// the cached flag does not change the handling.
        /// </summary>
        public void HandlePrototypes(GetGamePrototypesResponse response, bool cached)
        {
            _animalFactory.Templates.SetTemplates(response.Animals);
            _decoFactory.Templates.SetTemplates(response.Decorations);
            _enclosureFactory.Templates.SetTemplates(response.Enclosures);
            _buildingsFactory.Templates.SetTemplates(response.Buildings);
            _enclosureObjectFactory.Templates.SetTemplates(response.EnclosureObjects);
            _enclosureDecoFactory.Templates.SetTemplates(response.EnclosureDecos);
            _groundFactory.Templates.SetTemplates(response.Grounds);
            _employeeFactory.Templates.SetTemplates(response.Employees);
        }

        /// <summary>
        /// An unknown type string throws KeyNotFoundException with the type in the message. A known
        /// one delegates, and the repository decides whether the definition is actually added.
        /// </summary>
        public void ConditionallyAddGameObjectDefinition(string type, string id, GameObjectDefinition def)
        {
            if (_factoriesByGameObjectDefinitionType.ContainsKey(type))
            {
                _factoriesByGameObjectDefinitionType[type].ConditionallyAddGameObjectDefinition(id, def);
            }
            else
            {
                throw new KeyNotFoundException("Could not add game object definition for type '" + type + "'");
            }
        }

        /// <summary>
        /// Unlike ConditionallyAddGameObjectDefinition, an unknown type throws the indexer's
        /// KeyNotFoundException without a custom message.
        /// </summary>
        public GameObjectDefinition GetGameObjectDefinition(string type, string id)
        {
            return _factoriesByGameObjectDefinitionType[type].GetGameObjectDefinition(id);
        }

        /// <summary>
        /// Returns null for an unregistered entity type instead of throwing.
        /// </summary>
        public IQuataTiaEntityFactory GetFactoryByEntityType(GameEntityType gameEntityType)
        {
            return !_factoriesByGameEntityType.ContainsKey(gameEntityType) ? null : _factoriesByGameEntityType[gameEntityType];
        }

        /// <summary>
        /// Searches only the definition repository map, so GetFactory&lt;WasteFactory&gt;() finds
        /// its factory while GetFactory&lt;GroundFactory&gt;() returns null. When several
        /// repositories match T, the one returned follows dictionary enumeration order.
        /// </summary>
        public T GetFactory<T>()
        {
            return _factoriesByGameObjectDefinitionType.Values.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Nothing is loaded here; the manager counts as initialized as soon as this runs.
        /// </summary>
        protected override void InitializeSelf()
        {
            IsInitializedSelf = true;
        }

        /// <summary>
        /// Only the templates are cleared; the factories and all lookups stay registered.
        /// </summary>
        protected override void DeInitializeSelf()
        {
            ClearProtoypes();
        }

        /// <summary>
        /// Clears the same eight template sets that HandlePrototypes fills.
        /// </summary>
        public void ClearProtoypes()
        {
            _decoFactory.Templates.ClearTemplates();
            _animalFactory.Templates.ClearTemplates();
            _enclosureFactory.Templates.ClearTemplates();
            _buildingsFactory.Templates.ClearTemplates();
            _enclosureObjectFactory.Templates.ClearTemplates();
            _enclosureDecoFactory.Templates.ClearTemplates();
            _groundFactory.Templates.ClearTemplates();
            _employeeFactory.Templates.ClearTemplates();
        }
    }
}
