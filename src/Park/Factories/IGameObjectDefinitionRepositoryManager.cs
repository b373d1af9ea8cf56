/*
 * Works like the repository, but each definition is keyed by a type and an id.
 */
namespace GalsaNia.Quatatia.Park.Factories {
    public interface IGameObjectDefinitionRepositoryManager {
        void ConditionallyAddGameObjectDefinition(string type, string id, GameObjectDefinition def);
        GameObjectDefinition GetGameObjectDefinition(string type, string id);
    }
}
