/*
 * Creates bare entities from a registered definition id: a mesh renderer, a spatial module at the
 * origin with a cloned occupation, and the definition module. It adds no data, templates or
 * further modules. An unregistered id throws KeyNotFoundException.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Messages;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Park.Factories
{
  public class SimpleEntityFactory : IGameObjectDefinitionRepository
  {
    private Dictionary<string, GameObjectDefinition> _gameObjectDefinitions;
    private IMessageBus _messageBus;

    public SimpleEntityFactory(IMessageBus messageBus)
    {
      _messageBus = messageBus;
      _gameObjectDefinitions = new Dictionary<string, GameObjectDefinition>();
    }

    public void ConditionallyAddGameObjectDefinition(string id, GameObjectDefinition def)
    {
      _gameObjectDefinitions[id] = def;
    }

    public GameObjectDefinition GetGameObjectDefinition(string id)
    {
      return _gameObjectDefinitions[id];
    }

    /// <summary>
    /// The sprite name is the raw id with no prefix. The layer defaults to "GameObject".
    /// </summary>
    public GameEntity CreateEntity(string id, string layerName = "GameObject")
    {
      var entity = new GameEntity();
      entity.Renderer = new MeshRenderModule(_messageBus);
      entity.Renderer.SpriteName = id;
      entity.Renderer.Layer = layerName;

      entity.Spatial = new SpatialModule(entity);
      entity.Spatial.Init(0, 0, _gameObjectDefinitions[id].occupation.Clone(), 0);

      // The entity is set visible before the definition module is attached.
      entity.CurrentState = GameEntityState.Visible;

      entity.AddModule(_gameObjectDefinitions[id]);

      return entity;
    }

    public virtual void DeInitialize()
    {
    }
  }
}
