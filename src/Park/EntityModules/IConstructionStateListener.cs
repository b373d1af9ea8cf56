
/*
 * Notified when construction starts and when it finishes.
 */
namespace GalsaNia.Quatatia.Park.EntityModules {
    public interface IConstructionStateListener {
        void OnConstructionStarted();
        void OnConstructionFinished();
    }
}
