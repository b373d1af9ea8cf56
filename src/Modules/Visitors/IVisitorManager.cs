/*
 * Counts visitors and computes the maximum. Spawns an entrance visitor with the ticket price paid
 * and the ticket office, and spawns visitors in bulk for debugging.
 */
using GalsaNia.Core.Game.Entities;

namespace GalsaNia.Quatatia.Modules.Visitors {
    public interface IVisitorManager {

        int CurrentVisitors { get; }

        int CalcMaxVisitors();

        void SpawnEntranceVisitor(float payedTicketPrice, GameEntity ticketOffice);

        void DebugSpawnVisitor(int count = 1);
    }
}
