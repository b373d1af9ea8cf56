/*
 * Marks entities that have a parameterless SetInstance hook.
 */
namespace GalsaNia.Quatatia.Park.EntityModules {
    public interface IUniqueEntity {
        void SetInstance();
    }
}
