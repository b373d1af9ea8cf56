/*
 * Stores and returns game object definitions keyed by string id, adding them only conditionally.
 */
namespace GalsaNia.Quatatia.Park.Factories {

    public interface IGameObjectDefinitionRepository {
        void ConditionallyAddGameObjectDefinition(string id, GameObjectDefinition def);
        GameObjectDefinition GetGameObjectDefinition(string id);
    }
}
