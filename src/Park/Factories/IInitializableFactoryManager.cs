/*
 * Lets setup code add game object definitions by type and id, conditionally.
 */
using GalsaNia.Quatatia.Park.Factories;

namespace GalsaNia.Quatatia.Park {
    public interface IInitializableFactoryManager {
        void ConditionallyAddGameObjectDefinition(string type, string id, GameObjectDefinition def);
    }
}
