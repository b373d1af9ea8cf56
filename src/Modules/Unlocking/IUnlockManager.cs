/*
 * Locks, unlocks and checks features by UnlockableFeature, and reports whether it is initialized.
 */
namespace GalsaNia.Quatatia.Modules.Unlocking {
    public interface IUnlockManager {
        bool IsFeatureUnlocked(UnlockableFeature identifier);
		void LockFeature(UnlockableFeature id);
		void UnlockFeature(UnlockableFeature id);

        bool IsInitialized { get; }
    }
}
