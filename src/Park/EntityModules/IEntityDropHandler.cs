/*
 * Handles a dropped object, with MayDrop as a separate check on that object.
 */
namespace GalsaNia.Quatatia.Park.EntityModules {
    public interface IEntityDropHandler {
        void HandleDrop(object draggedObject);
        bool MayDrop(object draggedObject);
    }
}
