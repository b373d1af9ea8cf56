/*
 * Assigns a desire to a visitor, unassigns it, and lists current assignments as VOVisitorDesire
 * values.
 */
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Visitors.Desires {
    public interface IVisitorDesireManager {
        IVisitorDesire AssignDesire(VisitorData visitor);
        void UnassignDesire(VisitorData visitor);
        List<VOVisitorDesire> GetAssignedDesires();
    }
}
