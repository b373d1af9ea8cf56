/*
 * The data behind an entity, told when the entity is created, removed or updated.
 */
namespace GalsaNia.Quatatia.Park {
    public interface IGameEntityDataProvider {
        string Id { get; }
        void CommitEntityCreation();
        void CommitEntityRemoval();
        void CommitUpdate();
    }
}
