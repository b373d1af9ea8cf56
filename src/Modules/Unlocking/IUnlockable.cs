/*
 * Exposes the UnlockableFeature an object belongs to.
 */
namespace GalsaNia.Quatatia.Modules.Unlocking {
    public interface IUnlockable {
        UnlockableFeature Id { get; }
    }
}
