/*
 * Marks an object as tradable through a settable integer id.
 */
namespace GalsaNia.Quatatia.Modules.Trade {
    public interface ITradable {
        int Id { get; set; }
    }
}
