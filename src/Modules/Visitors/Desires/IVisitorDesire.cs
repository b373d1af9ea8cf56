/*
 * Links a visitor to a desire template and carries a disposing flag.
 */
namespace GalsaNia.Quatatia.Modules.Visitors.Desires {
    public interface IVisitorDesire {
        VOVisitorDesireTemplate Template { get; }
        VisitorData Visitor { get; }
        bool Disposing { get; }
    }
}
