/*
 * Reacts when any object is dragged over an entity.
 */
namespace GalsaNia.Quatatia.Park.EntityModules {
    public interface IEntityDragOverHandler {
        void HandleDragOver(object draggedObject);
    }
}
