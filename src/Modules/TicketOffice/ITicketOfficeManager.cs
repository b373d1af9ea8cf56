/*
 * Exposes the ticket office entity and its current increase per visitor.
 */
using GalsaNia.Core.Game.Entities;

namespace GalsaNia.Quatatia.Modules.TicketOffice {
    public interface ITicketOfficeManager {
        float CurrentIncreasePerVisitor { get; }
        GameEntity TicketOffice { get; }
    }
}
