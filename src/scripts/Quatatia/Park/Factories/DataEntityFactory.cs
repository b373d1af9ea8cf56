/*
 * Abstract base for factories that build entities from plain data keyed by a definition id, with
 * no templates. Definitions must be registered first. CreateEntity looks up the definition by id,
 * and an unregistered id throws KeyNotFoundException from the dictionary indexer. Subclasses hook
 * in through AddModules and then ModifyEntity.
 */
namespace GalsaNia.Quatatia.Park.Factories
{
  using System.Collections.Generic;
  using GalsaNia.Core.Game.Entities;
  using GalsaNia.Core.Game.Entities.Modules;
  using GalsaNia.Core.Messages;
  using GalsaNia.Quatatia.ValueObjects;

  public abstract class DataEntityFactory<TData> : IGameObjectDefinitionRepository
  {
    protected readonly IInstanceManager _instanceManager;
    protected readonly IMessageBus _messageBus;
    protected string _layerName = "GameObject";

    private Dictionary<string, GameObjectDefinition> _gameObjectDefinitions;

    public DataEntityFactory(IInstanceManager instanceManager, IMessageBus messageBus)
    {
      _instanceManager = instanceManager;
      _messageBus = messageBus;

      _gameObjectDefinitions = new Dictionary<string, GameObjectDefinition>();
    }

    public void ConditionallyAddGameObjectDefinition(string id, GameObjectDefinition def)
    {
      // Replaces any definition already registered under the same id.
      _gameObjectDefinitions[id] = def;
    }

    public GameObjectDefinition GetGameObjectDefinition(string id)
    {
      return _gameObjectDefinitions[id];
    }

    public GameEntity CreateEntity(string id, TData data)
    {
      var entity = new GameEntity();
      entity.Renderer = new MeshRenderModule(_messageBus);
      entity.Renderer.SpriteName = id;
      entity.Renderer.Layer = _layerName;

      entity.Spatial = new SpatialModule(entity);
      // The entity starts at cell 0,0 with z 0. The occupation is cloned so each entity can change
      // its own copy without touching the shared definition.
      entity.Spatial.Init(0, 0, _gameObjectDefinitions[id].occupation.Clone(), 0);

      entity.AddModule(_gameObjectDefinitions[id]);

      // Modules are added before ModifyEntity runs, so overrides of ModifyEntity can see them.
      AddModules(entity, data);
      ModifyEntity(entity, data);
      return entity;
    }

    protected virtual void AddModules(GameEntity entity, TData data)
    {
    }

    protected virtual void ModifyEntity(GameEntity entity, TData data)
    {
    }

    public virtual void DeInitialize()
    {
    }
  }
}
