/*
 * Kinds of park feature a visitor desire can target.
 */
namespace GalsaNia.Quatatia.Modules.Visitors.Desires {

    public enum VisitorDesireType {
        Animals,
        Stores,
        Toilets,
        Decorations,
    }
}
