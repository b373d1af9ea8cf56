/*
 * Notified when the entity's renderer is initialized and when it is de-initialized.
 */
namespace GalsaNia.Quatatia.Park.EntityModules {
    public interface IRenderListenerModule {
        void OnRendererInit();
        void OnRendererDeInit();
    }
}
